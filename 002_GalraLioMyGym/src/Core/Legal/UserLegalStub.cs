/*
 * No-op legal implementation that never shows a window and always reports no consent and a failed
 * startup check.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Legal;

namespace GalraLio.MyGym.Core.Legal
{
    public class UserLegalStub : IUserLegal
    {
        public Task<bool> TryGetConsentToProcessPersonalDataAsync()
        {
            return Task.FromResult(false);
        }

        public Task<bool> PerformStartupCheck()
        {
            return Task.FromResult(false);
        }

        public bool HasGivenConsentToProcessPersonalData => false;
    }
}

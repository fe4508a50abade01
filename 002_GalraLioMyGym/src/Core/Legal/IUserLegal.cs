using System.Threading.Tasks;

namespace GalraLio.MyGym.Core.Legal
{
    /// <summary>
    /// The player's acceptance of the terms of use and consent to process personal data. Anything
    /// that sends personal data (social login, personalised ads) asks HasGivenConsentToProcessPersonalData
    /// or TryGetConsentToProcessPersonalDataAsync first and stops on false.
    /// </summary>
    public interface IUserLegal
    {
        bool HasGivenConsentToProcessPersonalData { get; }

        /// <summary>
        /// True when consent is (or has just been) given; otherwise asks the player and returns the answer.
        /// </summary>
        Task<bool> TryGetConsentToProcessPersonalDataAsync();

        /// <summary>
        /// Makes sure the current terms of use are accepted; true when consent to process personal data is given.
        /// </summary>
        Task<bool> PerformStartupCheck();

        /// <summary>
        /// UserLegal gets it from LogicComponent; the stub has nothing to prepare.
        /// </summary>
        void Prepare() { }
    }
}

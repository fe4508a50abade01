/*
 * Saved "Legal" component holding the user's age flag, terms acceptance with its version, and
 * personal-data consent.
 */
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Core.Legal
{
    [SaveComponent("Legal")]
    public class LegalSaveModel : IComponentSave
    {
        public bool IsUnder16 { get; set; }
        public bool TermsOfUseAccepted { get; set; }

        /// <summary>
        /// Condition to check if user removed application's data.
        /// </summary>
        public bool ConsentRevoked => !TermsOfUseAccepted && LastAcceptedTermsOfUseVersion != 0;

        /// <summary>
        /// Stays 0 until the first acceptance, which lets ConsentRevoked tell a fresh save from one
        /// whose acceptance was cleared later.
        /// </summary>
        public int LastAcceptedTermsOfUseVersion { get; set; }
        public bool PersonalDataProcessingConsentGiven { get; set; }
    }
}

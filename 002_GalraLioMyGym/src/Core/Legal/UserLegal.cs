/*
 * Tracks terms-of-use acceptance and personal-data consent in a persisted LegalSaveModel and
 * drives the windows that collect them. PerformStartupCheck shows the terms window when the stored
 * accepted version is older than LegalDataProvider.Version. Acceptance then chains into the
 * consent window, and each step saves on the same frame. The data field is set only by
 * InitDefaultData or Deserialize, so one of them must run before any check.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Legal.Views;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Core.Legal
{
    public class UserLegal : LogicComponent, IUserLegal, IPersistent<LegalSaveModel>
    {
        private LegalSaveModel data;

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public LegalDataProvider LegalDataProvider { get; set; }

        public async Task<bool> TryGetConsentToProcessPersonalDataAsync()
        {
            if (HasGivenConsentToProcessPersonalData)
                return true;

            // The window answers through a callback, so a TaskCompletionSource turns it into the
            // awaited result. The age flag is stored inside the callback, while consent is stored
            // after the await.
            var consentTaskCompletionSource = new TaskCompletionSource<bool>();
            WindowWithOptionsRequest.Dispatch(new WindowTypes.LegalConsent(), new ConsentWindowOptions
            {
                ResultCallback = (isUnder16, consent) =>
                {
                    data.IsUnder16 = isUnder16;
                    consentTaskCompletionSource.SetResult(consent);
                }
            });

            bool result = await consentTaskCompletionSource.Task;
            data.PersonalDataProcessingConsentGiven = result;
            Debug.Log($"Consent to process personal data: {result}");
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return result;
        }

        public async Task<bool> PerformStartupCheck()
        {
            // A save whose acceptance was cleared after a real acceptance gets false without any
            // window being shown.
            if (data.ConsentRevoked)
                return false;

            if (AcceptedCurrentRules())
                return true;

            // The task completes only after the user accepts the terms and then answers the
            // consent window, so the result is the consent answer, not the acceptance.
            var tcs = new TaskCompletionSource<bool>();

            WindowWithOptionsRequest.Dispatch(new WindowTypes.TermsOfUse(), new TermsOfUseWindowOptions
            {
                OnAccepted = () =>
                {
                    OnTermsOfUseAccepted(tcs);
                }
            });

            return await tcs.Task;
        }

        private bool AcceptedCurrentRules()
        {
            if (!data.TermsOfUseAccepted)
                return false;
            // For example, accepted version 2 against a current Version 3 fails, so the terms
            // window is shown again.
            return data.LastAcceptedTermsOfUseVersion >= LegalDataProvider.Version;
        }

        private async void OnTermsOfUseAccepted(TaskCompletionSource<bool> tcs)
        {
            data.TermsOfUseAccepted = true;
            data.LastAcceptedTermsOfUseVersion = LegalDataProvider.Version;
            // Acceptance is saved before the consent prompt, so it persists even if the consent
            // step is never answered.
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            var consentGiven = await TryGetConsentToProcessPersonalDataAsync();
            tcs.SetResult(consentGiven);
        }

        public bool HasGivenConsentToProcessPersonalData => data.PersonalDataProcessingConsentGiven;

#region IPersistent<LegalSaveModel>

        public Priority LoadPriority => Priority.Simple;

        public void OnPreLoad() {}

        public void OnLoaded(bool success) {}

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC) {}

        public void OnLoadSkipped() {}

        public void InitDefaultData()
        {
            data = new LegalSaveModel();
        }

        public LegalSaveModel Serialize()
        {
            return data;
        }

        public bool Deserialize(LegalSaveModel save)
        {
            data = save;
            return true;
        }

#endregion
    }
}

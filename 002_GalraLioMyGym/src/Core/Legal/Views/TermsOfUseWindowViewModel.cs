/*
 * View model for the terms-of-use window. Its buttons raise LegalTextRequested with a title key
 * and the matching text from LegalDataProvider. Accepting closes the window before running the
 * stored acceptance callback.
 */
using System;
using DG.Tweening;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Core.Legal.Views
{
    [Binding]
    public class TermsOfUseWindowViewModel : WindowViewModel
    {
        private LegalDataProvider legalDataProvider;
        [Binding] 
        public event Action<string, string>
            LegalTextRequested;

        [Inject]
        public LegalDataProvider LegalDataProvider
        {
            get { return legalDataProvider; }
            set 
            {
                if (Equals(legalDataProvider, value)) return;
                legalDataProvider = value;
                OnPropertyChanged(nameof(LegalDataProvider));
            }
        }

        private System.Action onTermsAccepted;

        public System.Action OnTermsAccepted
        {
            get { return onTermsAccepted; }
            set 
            {
                if (Equals(onTermsAccepted, value)) return;
                onTermsAccepted = value;
                OnPropertyChanged(nameof(OnTermsAccepted));
            }
        }

        [Binding]
        public void ShowTermsOfUse()
        {
            // The first argument is passed through Loc.Get by the pop-up's ShowText, so it must be
            // a localization key.
            LegalTextRequested?.Invoke("TermsOfUse", LegalDataProvider.TermsOfUse);
        }

        [Binding]
        public void ShowPrivacyPolicy()
        {
            LegalTextRequested?.Invoke("PrivacyPolicy", LegalDataProvider.PrivacyPolicy);
        }

        [Binding]
        public void ShowUserAgreement()
        {
        }

        [Binding]
        public void OnAccepted()
        {
            ReadyToClose();
            // The callback runs 0.2 seconds after the close is requested, through a DOTween
            // delayed call, so whatever it opens next comes after this window has started closing.
            DOVirtual.DelayedCall(.2f, () => { OnTermsAccepted?.Invoke(); });
        }
    }
}

/*
 * Implements the settings window and its view model. Each time the window is shown, it resets to
 * the General tab. The view model exposes sound toggles, the player id, the version, legal texts,
 * social links, consent revocation and a language picker. Tab changes flow through the Tab
 * property, which stores the tab, fires SwitchPlate with the index and raises change notices for
 * the credits flags. ChooseLanguage fills Languages with one LanguageItem per supported language
 * and switches to the Localization tab. Each item's click applies its language, returns to General
 * and dispatches ReloadGym.
 */
namespace GalraLio.MyGym.View.UI.Windows.General
{
    using System;
    using System.Linq;
    using Core;
    using Core.Legal;
    using Core.Legal.Views;
    using Core.Network;
    using Core.Strange.Signals;
    using GalraLio.MyGym.Data;
    using static GalraLio.MyGym.Data.Loc;
    using Data.Localization;
    using Logic.Core.Saves;
    using UI.WindowTypes;
    using View.UI.Windows.UserReport;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityWeld.Binding ;
    using Utils;
    using View.UI.Windows.Dialogs;

    public class SettingsWindow : Window<SettingsWindowViewModel>
    {
        /// <summary>
        /// Member order fixes the integers used by Tab: General 0, Privacy 1, BeltatorTeam 2,
        /// Localization 3. ChooseLanguage and SwitchToGeneral rely on these literal values.
        /// </summary>
        public enum Tab
        {
            General,
            Privacy,
            BeltatorTeam,
            Localization
        }

        public override WindowType Type => new Settings();

        /// <summary>
        /// Passing true to GetComponentInChildren lets it find the legal pop-up even while that
        /// object is inactive.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // The privacy policy and the terms of use are shown in the window's legal text pop-up.
            ViewModel.LegalTextRequested += GetComponentInChildren<LegalTextPopUpViewModel>(true).ShowText;
        }

        public override void Show(bool show)
        {
            if (show)
            {
                // The tab is reset before base.Show runs, so every opening starts on General
                // regardless of the tab left open last time.
                ViewModel.Tab = (int) Tab.General;
            }

            base.Show(show);
        }
    }

    [Binding]
    public class SettingsWindowViewModel : WindowViewModel
    {
        private SettingsWindow.Tab currentTab;
        private ObservableList<LanguageItem> languages = new ObservableList<LanguageItem>();
        /// <summary>
        /// This stays unset until the view model's Awake reads the current language from Loc.
        /// </summary>
        private LocalizationLanguageItem currentLocalization;

        [Inject]
        public LocallySavedData LocallySavedData { get; set; }
        [Inject]
        public ContactSupportRequest ContactSupportRequest { get; set; }
        [Inject]
        public ReloadGym ReloadGym { get; set; }
        [Inject]
        public AppSettings AppSettings { get; set; }
        [Inject]
        public IUserLegal UserLegal { get; set; }
        [Inject("DataTables")]
        public ILocalizationDataProvider LocalizationDataProvider { get; set; }
        [Inject]
        public LegalDataProvider LegalDataProvider { get; set; }
        [Inject]
        public IModalDialog ModalDialog { get; set; }
        [Inject]
        public QuitFromApp QuitFromApp { get; set; }
        [Inject]
        public IServerApi ServerApi { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        /// <summary>
        /// The first argument is a fixed key naming the document and the second is its text.
        /// SettingsWindow.Awake routes both to the legal pop-up.
        /// </summary>
        [Binding]
        public event Action<string, string> LegalTextRequested;

        [Binding]
        public bool MusicOn
        {
            // Reads and writes go straight to the Sound singleton, and the view model keeps no
            // copy of its own.
            get { return Sound.instance.MusicOn; }
            set
            {
                if (MusicOn == value)
                    return;

                Sound.instance.MusicOn = value;

                OnPropertyChanged("MusicOn");
            }
        }

        [Binding]
        public bool SoundOn
        {
            get { return Sound.instance.SoundOn; }
            set
            {
                if (SoundOn == value)
                    return;

                Sound.instance.SoundOn = value;
                OnPropertyChanged("SoundOn");
            }
        }

        [Binding]
        public int Tab
        {
            get { return (int) CurrentTab; }
            set
            {
                // CurrentTab already raises Tab and the credits notices when the value differs.
                // SwitchPlate and the second Tab notice fire even when it does not, so setting Tab
                // = 0 while already on General still invokes SwitchPlate(0).
                CurrentTab = (SettingsWindow.Tab) value;

                SwitchPlate?.Invoke(value);

                OnPropertyChanged("Tab");
            }
        }

        [Binding]
        public event Action<int> SwitchPlate;

        [Binding]
        public string Version => "v " + Application.version;

        /// <summary>
        /// The name is recomputed on every read. Notification comes from the CurrentLocalization
        /// setter.
        /// </summary>
        [Binding]
        public string CurrentLanguage => Loc.instance.GetLocalisationLanguageName(CurrentLocalization);

        private SettingsWindow.Tab CurrentTab
        {
            get { return currentTab; }
            set
            {
                // ScrollCredits and IsCreditsShown are notified here because both are derived from
                // the current tab.
                if (currentTab == value)
                    return;

                currentTab = value;
                OnPropertyChanged("Tab");
                OnPropertyChanged("ScrollCredits");
                OnPropertyChanged("IsCreditsShown");
                OnPropertyChanged("CurrentTab");
            }
        }

        /// <summary>
        /// This is true only on the BeltatorTeam tab, the same as IsCreditsShown.
        /// </summary>
        [Binding]
        public bool ScrollCredits => CurrentTab == SettingsWindow.Tab.BeltatorTeam;
        
        LocalizationLanguageItem CurrentLocalization
        {
            get => currentLocalization;
            set
            {
                if (Equals(currentLocalization, value))
                    return;
                currentLocalization = value;
                OnPropertyChanged(nameof(CurrentLanguage));
                OnPropertyChanged(nameof(CurrentLanguageFlag));
                OnPropertyChanged(nameof(CurrentLocalization));
            } 
        }

        [Binding]
        public Sprite CurrentLanguageFlag => Resources.Load<Sprite>("UI/LanguageIcons/" + CurrentLocalization.iconId);

        [Binding]
        public string PlayerId
        {
            get
            {
                var profileId = LocallySavedData.ProfileId;

                // With no saved profile id, the label is empty rather than a bare "Player ID: ".
                return profileId == null ? string.Empty : "Player ID: " + profileId;
            }
        }
        
        [Binding]
        public ObservableList<LanguageItem> Languages
        {
            get => languages;
            private set
            {
                if (Equals(languages, value))
                    return;
                languages = value;
                OnPropertyChanged(nameof(Languages));
            } 
        }

        [Binding]
        public bool IsCreditsShown => CurrentTab == SettingsWindow.Tab.BeltatorTeam;
        
        protected override void Awake()
        {
            base.Awake();

            // The initial language is read once here. In this class, later changes come only
            // through a LanguageItem click.
            CurrentLocalization = Loc.instance.currentLanguageInfo;
        }

        [Binding]
        public void OnMailToClick()
        {
            // The window signals closing first, then requests the user report window with default
            // options.
            ReadyToClose();

            WindowWithOptionsRequest.Dispatch(new UserReportWindowType(), new UserReportWindowOptions());
        }

        [Binding]
        public async void OpenFacebookPage()
        {
            // The window is marked closed only after the open task completes. If that task throws,
            // ReadyToClose is skipped.
            await AppOrWebsiteOpener.Facebook(AppSettings.Data.FacebookId).OpenAsync();

            ReadyToClose();
        }

        [Binding]
        public async void OpenFacebookHelpPage()
        {
			// This works like the page opener above but targets the "pg/" + id + "/notes/" path.
			await AppOrWebsiteOpener.Facebook("pg/" + AppSettings.Data.FacebookId + "/notes/").OpenAsync();

			ReadyToClose();
        }

        [Binding]
        public void OpenPrivacyPolicy()
        {
            // The legal text comes from LegalDataProvider, and the key tells the pop-up which
            // document it is.
            LegalTextRequested?.Invoke("PrivacyPolicy", LegalDataProvider.PrivacyPolicy);
		}

        [Binding]
        public void OpenTermsOfUse()
        {
            LegalTextRequested?.Invoke("TermsOfUse", LegalDataProvider.TermsOfUse);
        }

        [Binding]
        public void OpenUserAgreement()
        {
        }

        [Binding]
        public async void OpenInstagramPage()
        {
			await AppOrWebsiteOpener.Instagram(AppSettings.Data.InstagramId).OpenAsync();

			ReadyToClose();
        }

        /// <summary>
        /// This is re-read from UserLegal each time the binding queries it.
        /// </summary>
        [Binding]
        public bool RevokeConsentAvailable => UserLegal.HasGivenConsentToProcessPersonalData;

        [Binding]
        public async void RevokeConsentRequested()
        {            
            // The window closes before the warning dialog appears, so it is gone whether or not
            // the user confirms.
            ReadyToClose();

            if (!await ModalDialog.WarningAboutPersonalDataConsentRevoke())
                return;

            // The app quits only when the server reports success. A failed result ends the method
            // with no further action.
            var result = await ServerApi.RevokePrivateDataCollectingConsent();
            if (result.IsOk)
            {
                QuitFromApp.Dispatch(true);
            }
        }

        [Binding]
        public void ChooseLanguage()
        {
            // Clearing first keeps repeated calls from duplicating rows.
            Languages.Clear();
            // Each row's callback captures this view model. It stores the chosen item, returns to
            // General (0), sets the language through Loc with the data-table provider and
            // dispatches ReloadGym.
            Languages.AddRange(Loc.instance.allSupportedLanguages.Select(item => new LanguageItem(item)
            {
                OnClick = loc =>
                {
                    CurrentLocalization = loc;
                    Tab = 0;

                    Loc.instance.SetLanguage(CurrentLocalization.localizationId, LocalizationDataProvider);
                    ReloadGym.Dispatch();
                }
            }));

            // 3 is Tab.Localization, the tab where the list is shown.
            Tab = 3;
        }
        
        [Binding]
        public void SwitchToGeneral()
        {
            // 0 is Tab.General.
            Tab = 0;
        }
        
        [Binding]
        public void OpenGalraLioPage()
        {
            Application.OpenURL("http://gamestudio.example/");
        }
    }
}

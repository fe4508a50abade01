/*
 * Backs the rate-us window: the view model receives its services through injected properties and
 * exposes two actions the window invokes, one sending the player to the store and one opening a
 * support request. Each property setter stores a new value and calls OnPropertyChanged with the
 * property's name only when the value differs, so setting the same instance again raises nothing.
 * RateUsWindow binds this view model to a window and reports the RateUs type for it.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI
{
    public class RateUsViewModel : WindowViewModel
    {
        /// <summary>
        /// Backing fields for the injected properties below; they stay null until injection runs,
        /// so both actions require injection to have completed.
        /// </summary>
        private IStoreOpener _storeOpener;
        private IAnalytics _analytics;
        private WindowHideRequest _windowHideRequest;
        private ILogicPlayerProfile _playerProfile;
        private LocallySavedData _locallySavedData;
        private ContactSupportRequest _contactSupportRequest;

        [Inject] public IStoreOpener StoreOpener
        {
            get => _storeOpener;
            set
            {
                if (Equals(_storeOpener, value))
                    return;
                _storeOpener = value;
                OnPropertyChanged("StoreOpener");
            }
        }
        
        [Inject]
        public IAnalytics Analytics
        {
            get => _analytics;
            set
            {
                if (Equals(_analytics, value))
                    return;
                _analytics = value;
                OnPropertyChanged("Analytics");
            }
        }
        
        [Inject]
        public WindowHideRequest WindowHideRequest
        {
            get => _windowHideRequest;
            set
            {
                if (Equals(_windowHideRequest, value))
                    return;
                _windowHideRequest = value;
                OnPropertyChanged("WindowHideRequest");
            }
        }
        
        [Inject]
        public ILogicPlayerProfile PlayerProfile
        {
            get => _playerProfile;
            set
            {
                if (Equals(_playerProfile, value))
                    return;
                _playerProfile = value;
                OnPropertyChanged("PlayerProfile");
            }
        }
        
        [Inject]
        public LocallySavedData LocallySavedData
        {
            get => _locallySavedData;
            set
            {
                if (Equals(_locallySavedData, value))
                    return;
                _locallySavedData = value;
                OnPropertyChanged("LocallySavedData");
            }
        }
        
        [Inject]
        public ContactSupportRequest ContactSupportRequest
        {
            get => _contactSupportRequest;
            set
            {
                if (Equals(_contactSupportRequest, value))
                    return;
                _contactSupportRequest = value;
                OnPropertyChanged("ContactSupportRequest");
            }
        }
        
        /// <summary>
        /// Opens the store, records a "RateUS" game event, hides the window and marks the profile
        /// as already rated; the flag is set last, after the hide signal has been dispatched.
        /// </summary>
        [UsedImplicitly] public void RateUs()
        {
            StoreOpener.OpenStore();
            Analytics.GameEvent("RateUS");
            WindowHideRequest.Dispatch();
            PlayerProfile.alreadyRateUs = true;
        }
        
        /// <summary>
        /// Hides the window first, then sends a support request whose topic carries the product
        /// name, player id and version and whose message is a greeting addressed to the company
        /// name.
        /// </summary>
        [UsedImplicitly] public void SendMail()
        {
            WindowHideRequest.Dispatch();
            string playerId = LocallySavedData.ProfileId;
            string subj = Application.productName + " improvements (Player id: " + (playerId != string.Empty ? playerId : "<none>") + ", v" + Application.version + ")";
            string message = "Hello " + Application.companyName + "!\n\n";
            ContactSupportRequest.Dispatch(new SupportRequest{Message = message, Topic = subj});
        }
    }
    
    public class RateUsWindow : Window<RateUsViewModel>
    {
        /// <summary>
        /// A new RateUs instance on each read is enough, since window types compare equal by
        /// runtime type alone.
        /// </summary>
        public override WindowType Type => new RateUs();
    }
}

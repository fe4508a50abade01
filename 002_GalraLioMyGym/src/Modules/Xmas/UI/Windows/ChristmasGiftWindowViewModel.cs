/*
 * Drives the gift-unpacking window. It keeps the total and remaining gift counts for binding,
 * grants a reward through XmasLogic for each opened box, and reports the opening to analytics.
 * While the window is alive, Start takes the main camera out of EasyTouch and switches the HUD
 * off. OnDestroy puts the cameras back and switches the HUD on again.
 */
using HedgehogTeam.EasyTouch;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    [Binding]
    public class ChristmasGiftWindowViewModel : WindowViewModel
    {
        [Inject]
        public IRewarder Rewarder
        {
            get { return _rewarder; }
            set
            {
                if (Equals(_rewarder, value)) return;
                _rewarder = value;
                OnPropertyChanged("Rewarder");
            }
        }

        [Inject]
        public IXmasLogic XmasLogic
        {
            get { return _xmasLogic; }
            set
            {
                if (Equals(_xmasLogic, value)) return;
                _xmasLogic = value;
                OnPropertyChanged("XmasLogic");
            }
        }

        private IRewarder _rewarder;
        private IXmasLogic _xmasLogic;
        private int _giftCount;
        private int _giftsLeft;

        [Binding]
        public int GiftCount
        {
            get { return _giftCount; }
            set
            {
                if (_giftCount == value) return;
                _giftCount = value;
                // GiftsCounter is built from both counts, so each count's setter notifies it as
                // well as itself.
                OnPropertyChanged("GiftsCounter");
                OnPropertyChanged("GiftCount");
            }
        }

        [Binding]
        public int GiftsLeft
        {
            get { return _giftsLeft; }
            set
            {
                if (_giftsLeft == value) return;
                _giftsLeft = value;
                OnPropertyChanged("GiftsCounter");
                OnPropertyChanged("GiftsLeft");
            }
        }

        /// <summary>
        /// For example, 10 gifts with 3 opened reads "7/10".
        /// </summary>
        [Binding]
        public string GiftsCounter => $"{GiftsLeft}/{GiftCount}";

        private IAnalytics _analytics;

        [Inject]
        public IAnalytics Analytics
        {
            get { return _analytics; }
            set
            {
                if (Equals(_analytics, value)) return;
                _analytics = value;
                OnPropertyChanged("Analytics");
            }
        }

        private IPlayerProfileManager _playerProfile;

        [Inject]
        public IPlayerProfileManager PlayerProfile
        {
            get { return _playerProfile; }
            set
            {
                if (Equals(_playerProfile, value)) return;
                _playerProfile = value;
                OnPropertyChanged("PlayerProfile");
            }
        }
        
        protected override void Start()
        {
            base.Start();
            EasyTouch.RemoveCamera(Camera.main);
            SwitchHud(false);
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The camera at index 0 is removed and added again after the main camera. This
            // registers the main camera ahead of it before touch input is enabled.
            Camera cam = EasyTouch.GetCamera(0);
            EasyTouch.RemoveCamera(cam);
            EasyTouch.AddCamera(Camera.main, true);
            EasyTouch.AddCamera(cam, true);
            EasyTouch.SetEnabled(true);
            SwitchHud(true);
        }

        /// <summary>
        /// Searches the scene for the HUD and for every HudWindowOpener on each call. The openers'
        /// enabled flag follows the argument.
        /// </summary>
        void SwitchHud(bool enable)
        {
            HUD hud = Object.FindObjectOfType<HUD>();
            if (enable) hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.None);
            else hud.ModeSelectStrategy.SetPreviousMode();

            HudWindowOpener[] elements = Object.FindObjectsOfType<HudWindowOpener>();
            foreach (var element in elements)
            {
                element.enabled = enable;
            }
        }
        
        [UsedImplicitly]
        public void OpenBox()
        {
            XmasLogic.GiveGiftReward();
            // A reward is granted on every call, but the counter stops at zero and never goes
            // negative.
            if (GiftsLeft > 0) GiftsLeft--;
        }

        public void OnWindowOpening()
        {
            // Nothing is sent for a count of zero or less. The event carries the player's level
            // and the total gift count.
            if (GiftCount > 0)
                Analytics.GameEvent("ChristmasOpenGifts", 
                    new GameEventParam("Level", PlayerProfile.level),
                    new GameEventParam("GiftsAmount", GiftCount));
        }
    }
}

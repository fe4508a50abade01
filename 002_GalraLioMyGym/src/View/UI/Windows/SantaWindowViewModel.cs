/*
 * Drives a seasonal window with four tabs: two shop tabs that list items from the "Xmas" shop for
 * the Decor or Interior category, and two leaderboard tabs that hand off to a child
 * LeaderboardWindowViewModel for world or friends-only rankings. Setting CurrentTab goes through
 * SwitchToTab, which updates SubHeader and IsShop. It then either fills CurrentItems through
 * ShowCategory or asks the leaderboard to load. Each shop switch also reloads the three seasonal
 * currency counts from the injected wallet. Start must run before a leaderboard tab is chosen,
 * because Start is where the child leaderboard is looked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityWeld.Binding;
using Observable = UnityWeld.Binding.Observable;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class SantaWindowViewModel : General.WindowViewModel
    {
        [Inject]
        public ShoppingProvider Shop { get; set; }

        private ILogicPlayerProfile playerProfile;

        [Inject]
        public ILogicPlayerProfile PlayerProfile
        {
            get { return playerProfile; }
            set
            {
                playerProfile = value;
                OnPropertyChanged("PlayerProfile");
            }
        }

        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject]
        public IWallet Wallet { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        /// <summary>
        /// Read from the wallet on every get; nothing in this class raises a change notification
        /// for Coins or FitBucks.
        /// </summary>
        [Binding]
        public int Coins
        {
            get { return Wallet.GetAmountOf(CurrencyType.Coins); }
        }

        [Binding]
        public int FitBucks
        {
            get { return Wallet.GetAmountOf(CurrencyType.FitBucks); }
        }

        private int candies;

        [Binding]
        public int Candies
        {
            get { return candies; }
            set
            {
                // The early return skips the notification when the value is unchanged, which is
                // the pattern every bound setter here follows.
                if (candies == value) return;
                candies = value;
                OnPropertyChanged("Candies");
            }
        }

        private int toys;

        [Binding]
        public int Toys
        {
            get { return toys; }
            set
            {
                if (toys == value) return;
                toys = value;
                OnPropertyChanged("Toys");
            }
        }

        private int snowflakes;

        [Binding]
        public int Snowflakes
        {
            get { return snowflakes; }
            set
            {
                if (snowflakes == value) return;
                snowflakes = value;
                OnPropertyChanged("Snowflakes");
            }
        }

        private string subHeader;

        [Binding]
        public string SubHeader
        {
            get { return subHeader; }
            set
            {
                if (string.Equals(subHeader, value, StringComparison.Ordinal))
                    return;
                subHeader = value;
                OnPropertyChanged("SubHeader");
            }
        }

        /// <summary>
        /// Indexes Categories directly, so reading this while Categories is null throws; this
        /// property and DecorCategory are re-notified by the Categories setter.
        /// </summary>
        [Binding]
        public ShopCategoryViewModel InteriorCategory
        {
            get { return Categories[ShopItemType.Interior]; }
        }

        [Binding]
        public ShopCategoryViewModel DecorCategory
        {
            get { return Categories[ShopItemType.Decor]; }
        }

        private float scrollPosition;

        [Binding]
        public float ScrollPosition
        {
            get { return scrollPosition; }
            set
            {
                if (scrollPosition == value) return;
                scrollPosition = value;
                OnPropertyChanged("ScrollPosition");
            }
        }

        private bool isShop;

        [Binding]
        public bool IsShop
        {
            get { return isShop; }
            set
            {
                if (isShop == value) return;
                isShop = value;
                OnPropertyChanged("IsShop");
            }
        }

        private bool shopIsDecor;

        [Binding]
        public bool ShopIsDecor
        {
            get { return shopIsDecor; }
            set
            {
                if (shopIsDecor == value) return;
                shopIsDecor = value;
                OnPropertyChanged("ShopIsDecor");
            }
        }

        private Dictionary<ShopItemType, ShopCategoryViewModel> categories;

        private Dictionary<ShopItemType, ShopCategoryViewModel> Categories
        {
            get { return categories; }
            set
            {
                // Dictionaries compare by reference here, so only assigning a different instance
                // re-notifies the two category properties derived from it.
                if (Equals(categories, value)) return;

                categories = value;
                OnPropertyChanged("InteriorCategory");
                OnPropertyChanged("DecorCategory");
                OnPropertyChanged("Categories");
            }
        }

        /// <summary>
        /// ShowCategory refills this list in place rather than replacing it, so bindings keep the
        /// same instance.
        /// </summary>
        [Binding]
        public ObservableList<ShopItemViewModel> CurrentItems { get; } = new ObservableList<ShopItemViewModel>();

        LeaderboardWindowViewModel leaderboard;
        
        protected override void Start()
        {
            base.Start();

            // Passing true also finds a leaderboard on an inactive child; tabs 2 and 3 use this
            // field, so they need Start to have run first.
            leaderboard = GetComponentInChildren<LeaderboardWindowViewModel>(true);
        }

        private int _currentTab;

        [Binding]
        public int CurrentTab
        {
            get { return _currentTab; }
            set
            {
                if (_currentTab == value) return;
                
                // SwitchToTab stores the index itself, so calling SwitchToTab directly changes the
                // tab without raising the CurrentTab notification.
                SwitchToTab(value);
                OnPropertyChanged("CurrentTab");
            }
        }

        /// <summary>
        /// Tab indices are 0 for the Decor shop, 1 for the Interior shop, 2 for the world
        /// leaderboard and 3 for the friends leaderboard; any other value throws ArgumentException
        /// after _currentTab has already been assigned.
        /// </summary>
        public void SwitchToTab(int value)
        {
            _currentTab = value;
            switch (value)
            {
                case 0:
                    ShowCategory(ShopItemType.Decor);
                    SubHeader = Loc.Get("idChrismtasDecor");
                    break;
                case 1:
                    ShowCategory(ShopItemType.Interior);
                    SubHeader = Loc.Get("idChrismtasInterior");
                    break;
                case 2:
                    SubHeader = Loc.Get("idWorldLeaderBoards");
                    // Hides the shop part; IsFriendsOnly is set before LoadTopOfSelected so the
                    // load uses the chosen scope.
                    IsShop = false;
                    leaderboard.IsFriendsOnly = false;
                    leaderboard.LoadTopOfSelected();
                    break;
                case 3:
                    SubHeader = Loc.Get("idFriendsLeaderBoards");
                    IsShop = false;
                    leaderboard.IsFriendsOnly = true;
                    leaderboard.LoadTopOfSelected();
                    break;
                default:
                    throw new ArgumentException($"wrong tab idx type {_currentTab}");
            }
        }

        public void ShowCategory(ShopItemType categoryType)
        {
            // The seasonal currency counts are re-read on each shop switch; because their setters
            // notify only on change, unchanged amounts cause no binding update.
            Candies = Wallet.GetAmountOf(CurrencyType.Xmas18Candies);
            Toys = Wallet.GetAmountOf(CurrencyType.Xmas18Toys);
            Snowflakes = Wallet.GetAmountOf(CurrencyType.Xmas18Snowflakes);

            if (categoryType == ShopItemType.Decor || categoryType == ShopItemType.Interior)
            {
                IsShop = true;
                ShopIsDecor = categoryType == ShopItemType.Decor;
                // With no Categories dictionary, a fresh model of the requested type is taken from
                // CategorieModels; First throws InvalidOperationException if none matches.
                if (Categories == null)
                {
                    ShopCategoryViewModel ssvm = CategorieModels.First(model => model.Type == categoryType);
                    ShowCategory(ssvm);
                    return;
                }

                ShowCategory(Categories[categoryType]);
                return;
            }

            throw new ArgumentException($"wrong category type {categoryType}");
        }

        private void ShowCategory(ShopCategoryViewModel category)
        {
            // The list is cleared first so it holds only the chosen category's items.
            CurrentItems.Clear();

            foreach (var item in category.GetItems(Shop.GetShop("Xmas"), Shop))
            {
                // Each item receives its injected dependencies before it enters the bound list, so
                // views see it ready to use.
                Binder.injector.Inject(item);
                CurrentItems.Add(item);
            }
            // Scrolling resets to the top for every newly shown category.
            ScrollPosition = 0;
        }

        /// <summary>
        /// Yields a new DecorCategory on each enumeration; it is the only model this produces.
        /// </summary>
        private IEnumerable<ShopCategoryViewModel> CategorieModels
        {
            get
            {
                yield return new DecorCategory();
            }
        }
    }
}

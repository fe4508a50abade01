/*
 * Backs the bank window. Show picks the in-app shop's bank packs for one currency and can swap the
 * first pack for a free one. It then rebuilds the bound Items list with one injected
 * BankItemViewModel per pack and reads the Coins and FitBucks balances from the injected wallet.
 * The injected PlayerProfile, Wallet, Shop, Binder and ReportNetworkStatus are used without null
 * checks, so they must be set before Start or Show runs. CheckAndReportNetworkState is a separate
 * call that lets the owning window react to a failed connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Utils;
using UnityEngine;
using UnityWeld.Binding;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class BankViewModel : WindowViewModel
    {
        private ILogicPlayerProfile playerProfile;
        /// <summary>
        /// Unlike the other injected setters, this one has no equality check, so assigning the same
        /// profile still raises a change notification; Start relies on that.
        /// </summary>
        [Inject]
        public ILogicPlayerProfile PlayerProfile
        {
            get => playerProfile;
            set
            {
                playerProfile = value;
                OnPropertyChanged("PlayerProfile");
            }
        }

        private IWallet playerProfileWallet;
        [Inject]
        public IWallet Wallet
        {
            get => playerProfileWallet;
            set
            {
                if (object.Equals(playerProfileWallet, value))
                    return;
                playerProfileWallet = value;
                OnPropertyChanged("Wallet");
            }
        }

        private ShoppingProvider shop;
        [Inject]
        public ShoppingProvider Shop
        {
            get => shop;
            set
            {
                if (object.Equals(shop, value))
                    return;
                shop = value;
                OnPropertyChanged("Shop");
            }
        }

        private IInjectionBinder binder;
        [Inject]
        public IInjectionBinder Binder
        {
            get => binder;
            set
            {
                if (object.Equals(binder, value))
                    return;
                binder = value;
                OnPropertyChanged("Binder");
            }
        }

        private ReportNetworkStatus reportNetworkStatus;

        [Inject]
        public ReportNetworkStatus ReportNetworkStatus
        {
            get => reportNetworkStatus;
            set
            {
                if (object.Equals(reportNetworkStatus, value))
                    return;
                reportNetworkStatus = value;
                OnPropertyChanged("ReportNetworkStatus");
            }
        }
        
        [Binding]
        public ObservableList<BankItemViewModel> Items { get; } = new ObservableList<BankItemViewModel>();

        [Binding]
        public string WindowTitle => Loc.Get("bankHeader");

        private int coins;

        [Binding]
        public int Coins
        {
            get => coins;

            set
            {
                if (coins == value)
                    return;
                coins = value;
                OnPropertyChanged("Coins");
            }
        }

        private int fitBucks;

        [Binding]
        public int FitBucks
        {
            get => fitBucks;

            set
            {
                if (fitBucks == value)
                    return;
                fitBucks = value;
                OnPropertyChanged("FitBucks");
            }
        }

        private bool isCoinsBank;

        [Binding]
        public bool IsCoinsBank
        {
            get => isCoinsBank;
            set
            {
                if (isCoinsBank == value)
                    return;
                isCoinsBank = value;
                OnPropertyChanged("IsCoinsBank");
            }
        }

        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();
            // Reassigning the profile to itself raises PropertyChanged("PlayerProfile") on this
            // view model, so any change inside the profile makes bindings on it read their values
            // again.
            PlayerProfile.PropertyChanged += (s, a) => { PlayerProfile = PlayerProfile; };
        }

        [Binding]
        public void ShowCoins()
        {
            Show(CurrencyType.Coins);
        }

        private void RefreshCurrencies()
        {
            Coins = Wallet.GetAmountOf(CurrencyType.Coins);
            FitBucks = Wallet.GetAmountOf(CurrencyType.FitBucks);
        }

        [Binding]
        public void ShowBucks()
        {
            Show(CurrencyType.FitBucks);
        }

        /// <summary>
        /// A freeAmount of 0 shows the matching packs as they are. Any other value replaces the
        /// first matching pack with a free item made from the currency and that amount, so at least
        /// one pack must match here. For example, Show(CurrencyType.Coins, 50) lists the coin packs
        /// with a free item built from Coins and 50 in first place.
        /// </summary>
        public void Show(CurrencyType currency, int freeAmount = 0)
        {
            IsCoinsBank = currency == CurrencyType.Coins;
            List<BankShopItem> shopItems = Shop.InAppShop
                .GetItems<BankShopItem>()
                .Where(item => item.Currency == currency && item.IsCoinsPack)
                .ToList();

            if (freeAmount != 0)
            {
                shopItems.RemoveAt(0);
                BankShopItem itemFree = BankShopItem.CreateFreeItem(currency, freeAmount);
                // The newly created free item gets its dependencies from the injector here, before
                // it joins the list like the shop's own packs.
                Binder.injector.Inject(itemFree, false);
                shopItems.Insert(0, itemFree);
            }
            
            Show(shopItems);
            RefreshCurrencies();
        }

        /// <summary>
        /// Returns true only for GenericNetworkStatus.OK; any other status is dispatched through
        /// the injected signal and false is returned, so the caller decides what to do with the
        /// window.
        /// </summary>
        public bool CheckAndReportNetworkState()
        {
            GenericNetworkStatus connectionStatus = NetworkStatusChecker.CurrentStatus;
            if (connectionStatus == GenericNetworkStatus.OK)
                return true;

            ReportNetworkStatus.Dispatch(connectionStatus);
            return false;
        }

        private void Show(IEnumerable<BankShopItem> items)
        {
            Items.Clear();

            foreach (BankShopItem item in items)
            {
                // Only the first entry of Currencies and OldCurrencies is used, and First throws
                // if either sequence is empty.
                ICurrency currency = item.Currencies.First();
                ICurrency oldCurrency = item.OldCurrencies.First();
                
                // PriceReal uses the store's localized price string and falls back to the
                // localized "Collect" text when the product has no metadata. Packs without a soft
                // price still get a Price built from one coin, so Price is never left null.
                // IsOneTimeOffer is true when the amounts differ, e.g. an old 1000 against a
                // current 1200. OldCostValue then reads "1,000" in an English culture.
                BankItemViewModel viewModel = new BankItemViewModel
                {
                    Value = item.Currencies,
                    Icon = item.Icon,
                    Percent = item.Percent,
                    PriceReal = item.ProductInfo.MetaData?.localizedPriceString ?? Loc.Get("Collect"),
                    Badge = item.Badge,
                    Data = item,
                    IsFree = item.IsFree,
                    HasSoftPrice = item.HasSoftPrice,
                    Price = item.HasSoftPrice ? new ItemPriceViewModel(item.Price) : new ItemPriceViewModel(new ItemPrice(CurrencyExt.Of<Coins>(1), 0)),
                    IsOneTimeOffer = !(oldCurrency.Amount == currency.Amount),
                    OldCostValue = oldCurrency.Amount.ToString("N0")
                };

                // Injection runs before the view model is added, so it is complete by the time the
                // list reports the addition.
                Binder.injector.Inject(viewModel, false);
                Items.Add(viewModel);
            }
        }
    }
}

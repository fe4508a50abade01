using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.UnlockWindow;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    /// <summary>
    /// Lists what is missing of a price (slots res0..res3: icon and count) with the FitBucks it
    /// costs to cover. Buying spends those FitBucks and adds the missing items, then answers the
    /// caller with true; without enough FitBucks the bank opens and the answer is false, as it is
    /// when the window is closed.
    /// </summary>
    public class BuyMissingResourcesWindow : Window<EmptyWinowViewModel, BuyMissingResourcesWindowOptions>
    {
        private const int SlotsCount = 4;

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public IWallet Wallet { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [SerializeField] private ColorTriad colors = new ColorTriad();

        private BuyMissingResourcesWindowOptions options;

        public override WindowType Type => new WindowTypes.BuyMissingResources();

        protected override bool ViewModelRequired => false;

        protected override BuyMissingResourcesWindowOptions DefaultOptions => new BuyMissingResourcesWindowOptions { ItemPrice = new ItemPrice() };

        protected override void Awake()
        {
            base.Awake();
            genericView.SetButtonCallback("btnBuy", Buy);
        }

        /// <summary>Closing without buying answers false.</summary>
        public override void BeforeClose()
        {
            Answer(false);
        }

        protected override void ParseOptions(BuyMissingResourcesWindowOptions opts)
        {
            options = opts;
            var shortage = PlayerProfile.GetPriceShortage(opts.ItemPrice) ?? new ItemPrice();
            var shown = opts.ShowHavingItems ? opts.ItemPrice : shortage;
            var slot = 0;
            foreach (var currency in shown.Currencies)
                FillSlot(ref slot, Icons.Currencies.IconByType(currency.Type), Wallet.GetAmountOf(currency.Type), currency.Amount, opts);
            foreach (var resource in shown.Resources)
                FillSlot(ref slot, Storable.GetIcon(resource.Type), Storage.GetResourcesCount(resource.Type), resource.Amount, opts);
            for (; slot < SlotsCount; slot++)
                genericView.SetActive("res" + slot, false);
            genericView.SetText("bucksPrice", Storage.GetExtraBucksPrice(opts.ItemPrice).value.ToString());
        }

        private void FillSlot(ref int slot, Sprite icon, int held, int needed, BuyMissingResourcesWindowOptions opts)
        {
            if (slot >= SlotsCount)
                return;
            genericView.SetActive("res" + slot);
            genericView.SetSprite("res" + slot + "_icon", icon);
            var text = opts.ShowHavingItems ? held + "/" + needed : needed.ToString();
            if (opts.UseFormatter)
                text = text.SetColor(held >= needed ? colors.EnoughColor : colors.NotEnoughColor);
            genericView.SetText("res" + slot + "_text", text);
            slot++;
        }

        private void Buy()
        {
            var info = new SpendingInfo("BuyMissingResources", "Shortage");
            var shortage = PlayerProfile.GetPriceShortage(options.ItemPrice);
            if (shortage != null && !PlayerProfile.SpendMoney(Storage.GetExtraBucksPrice(options.ItemPrice).ToItemPrice(), info))
            {
                Answer(false);
                Hide();
                WindowWithOptionsRequest.Dispatch(new WindowTypes.Bank(), new BankWindowOptions { Currency = CurrencyType.FitBucks });
                return;
            }
            if (shortage != null)
                PlayerProfile.AddPriceAsReward(shortage, info, true);
            // Hidden before the answer: hiding closes the windows made from prefabs, the one the
            // caller opens on the answer too.
            var callback = options.Callback;
            options.Callback = null;
            Hide();
            callback?.Invoke(true);
        }

        /// <summary>The caller is answered once per opening.</summary>
        private void Answer(bool bought)
        {
            var callback = options?.Callback;
            if (options != null)
                options.Callback = null;
            callback?.Invoke(bought);
        }
    }
}

/*
 * Shows a window of up to four shortage slots (icon and amount) and the FitBucks price, then runs
 * a single caller-supplied handler depending on the button pressed. Prepare resets the handlers,
 * the slots and the close-all setting before each show. Every exit path captures its handler,
 * clears all handlers and closes the window before it invokes the handler, so a handler may reopen
 * this window with new handlers.
 */
using System;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Tells the player what is missing (currencies and resources, or sportsmen) and offers to
    /// get it for FitBucks (OnConfirm, after OnBeforeConfirm) or to open the shop (OnOpenShop);
    /// closing otherwise runs OnCancel. Each On.. call clears the previous handlers, so callers
    /// set them after it. With needToCloseCurrentWindow off, windows made from prefabs stay open
    /// beneath it.
    /// </summary>
    public class ConfirmWithBucks : UIBaseView
    {
        private const int SlotsCount = 4;

        public Action OnConfirm, OnCancel, OnOpenShop, OnBeforeConfirm;

        private bool closeCurrentWindow = true;

        public override WindowType Type => new WindowTypes.ConfirmWithBucks();

        /// <summary>
        /// This is true by default and is reset on every show by Prepare from
        /// needToCloseCurrentWindow.
        /// </summary>
        public override bool CloseAllOnShow => closeCurrentWindow;

        protected override void Awake()
        {
            base.Awake();
            genericView.SetButtonCallback("btnConfirm", Confirm);
            genericView.SetButtonCallback("btnShop", OpenShop);
            // The cancel button goes through OnBackgroundClick, so both ways of closing run
            // OnCancel.
            genericView.SetButtonCallback("btnCancel", OnBackgroundClick);
        }

        public void OnNeedResources2(ItemPrice shortage, int bucksPrice, bool needToCloseCurrentWindow, bool suggestOpenShop)
        {
            Prepare(bucksPrice, needToCloseCurrentWindow, suggestOpenShop);
            genericView.SetText("header", Loc.Get("confirmNotEnoughRes"));
            var slot = 0;
            // Currencies with an amount of zero or less are skipped, while resources always take a
            // slot. Currencies are filled first, so with 3 currencies short and 2 resources short,
            // only the first resource fits and the second is dropped.
            foreach (var currency in shortage.Currencies)
                if (currency.Amount > 0)
                    FillSlot(ref slot, Icons.Currencies.IconByType(currency.Type), currency.Amount);
            foreach (var resource in shortage.Resources)
                FillSlot(ref slot, Storable.GetIcon(resource.Type), resource.Amount);
            Show();
        }

        public void OnNeedSportsmen(SportsmanCostUnit[] missing, int bucksPrice)
        {
            Prepare(bucksPrice, true, true);
            genericView.SetText("header", Loc.Get("confirmNotEnoughRes"));
            var slot = 0;
            foreach (var unit in missing)
                FillSlot(ref slot, SingletonResource<GUICollections>.instance.sportsmenIcons.GetSportsmanIcon(unit.sportsmanType), Math.Max(1, unit.count));
            Show();
        }

        public override void OnBackgroundClick()
        {
            // The handler is copied first because Clear nulls it. It is invoked last so that it
            // runs on a closed window with all handlers cleared.
            var cancel = OnCancel;
            Clear();
            base.OnBackgroundClick();
            cancel?.Invoke();
        }

        private void Prepare(int bucksPrice, bool needToCloseCurrentWindow, bool suggestOpenShop)
        {
            // Clearing here drops the handlers of any earlier show, including one that was never
            // closed.
            Clear();
            closeCurrentWindow = needToCloseCurrentWindow;
            genericView.SetText("bucksPrice", bucksPrice.ToString());
            genericView.SetActive("btnShop", suggestOpenShop);
            // All slots are hidden first so that slots from an earlier, longer shortage do not
            // stay visible.
            for (var i = 0; i < SlotsCount; i++)
                genericView.SetActive("res" + i, false);
        }

        /// <summary>Slots res0..res3; what does not fit is left out.</summary>
        private void FillSlot(ref int slot, Sprite icon, int amount)
        {
            // Once slot reaches 4, further calls return without incrementing.
            if (slot >= SlotsCount)
                return;
            genericView.SetActive("res" + slot);
            genericView.SetSprite("res" + slot + "_icon", icon);
            genericView.SetText("res" + slot + "_text", amount.ToString());
            slot++;
        }

        private void Confirm()
        {
            // Both handlers are captured before Clear, and they run in order: OnBeforeConfirm and
            // then OnConfirm.
            var before = OnBeforeConfirm;
            var confirm = OnConfirm;
            Clear();
            Hide();
            before?.Invoke();
            confirm?.Invoke();
        }

        private void OpenShop()
        {
            var openShop = OnOpenShop;
            Clear();
            Hide();
            openShop?.Invoke();
        }

        private void Clear()
        {
            OnConfirm = null;
            OnCancel = null;
            OnOpenShop = null;
            OnBeforeConfirm = null;
        }
    }
}

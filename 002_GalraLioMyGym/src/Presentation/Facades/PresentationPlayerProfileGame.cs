/*
 * In-game player profile presenter. It exposes the injected storage and turns storage-full and
 * not-enough-money notices into GUI windows. WarnStorageIsFull either shows a confirmation first,
 * whose confirm action opens the storage upgrade window, or opens that window at once. The window
 * is filled from the storage's current capacity, next capacity and upgrade cost. Buying calls
 * BuyNextUpgrade and, on success, reports the new capacity. While the window opens, room
 * activation is switched off until the camera has moved to a fixed point.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.Presentation.Base;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Player Profile Game")]
    public class PresentationPlayerProfileGame : PresentationPlayerProfileBase
    {
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }
        [Inject]
        public Game Game { get; set; }
        [Inject]
        public IStorage Storage { get; set; }

        /// <summary>
        /// Routes the base class's storage hook to the injected storage, so the upgrade code below
        /// and base-class callers share one instance.
        /// </summary>
        public override IStorage storage { get { return Storage; } }
        public SingleActionIcon.Holder storageOverheadIcon;



        public override void Subscribe(ILogicPlayerProfile playerProfile)
        {
            base.Subscribe(playerProfile);
        }

        internal void OnPostLoadEvent()
        {
            gui.hud.RequestUpdateHUD();
        }

        internal void OnNotEnoughMoneyEvent(ItemPrice price, bool spendBucksIfNecessary)
        {
            gui.NeedMoneyMsg(price, spendBucksIfNecessary);
        }

        public override void WarnStorageIsFull(bool showWarningFirst)
        {
            if (showWarningFirst == true)
            {
                gui.confirmWnd.OnStorageNotEnough();
                // With a warning first, the upgrade window appears only through this confirm
                // handler.
                gui.confirmWnd.OnConfirm = ShowUpgradeStorageWindow;
            }
            else ShowUpgradeStorageWindow();
        }

        void ShowUpgradeStorageWindow()
        {
            // When no further upgrade exists, the method logs an error and opens no window.
            if (storage.CanUpgrade == false)
            {
                Debug.LogError("PresentationStorage : upgrade not available");
                return;
            }
            var view = PresentationBuyHelper.BuyWithResources(gui, this, storage.CapacityUpgradeCost, OnBuyClicked);
            view.header = Loc.Get("storageExpandHeader");
            var text = view.IsolateHeader("expandStorage");
            text.SetText("from", storage.Capacity.ToString());
            text.SetText("to", storage.CapacityNext.ToString());
            // The difference is computed here, e.g. capacity 50 and next capacity 75 show "+25".
            text.SetText("diff", "+" + (storage.CapacityNext - storage.Capacity));
            text.SetText("description", Loc.Get("storageExpandIncreaseCap"));
            view.actionButtonPrefixText = Loc.Get("idUpgrade");

            // Rooms stay inactive while the camera moves and are re-enabled only in the completion
            // callback of CenterCameraOn.
            clubInteractionProvider.AllowRoomsActivation(false);
            CameraController.instance.CenterCameraOn(new UnityEngine.Vector3(-3.6f, 0f, 0.2f), delegate { clubInteractionProvider.AllowRoomsActivation(true); });
        }
        void OnBuyClicked()
        {
            // The success message is shown only when the purchase returns true, and it reads
            // storage.Capacity after buying.
            if (Storage.BuyNextUpgrade())
                gui.confirmWnd.OnCustom(
                    Loc.Get("storageUpgradedHeader"),
                    Loc.Get("storageUpgradedMessage", (object)storage.Capacity));
        }
    }
}

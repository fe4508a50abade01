/*
 * Sport agency window presenter. Start takes the sportsmen agency view from the GUI, hooks its
 * show, select, tab, timer and hide callbacks, and subscribes to the static sportsman type-change
 * and character birth events; OnDestroy unsubscribes both. UpdateView redraws by active tab: tab 0
 * shows owned sportsmen by type plus the sell slots, and every other tab drops the selection and
 * shows the buy slots. Buy clicks and sportsman selection call into the logic and then redraw. The
 * timer tick shows the buy-slot countdown and refreshes the slots when it runs out.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Presentation.Base;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sport Agency")]
    public class PresentationSportAgency : BasePresenter<PresentationSportAgency, LogicSportAgency>
    {
        /// <summary>
        /// Taken from the GUI in Start; every updater and GetView read it from here.
        /// </summary>
        private SportsmenAgencyView view;

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }
        [Inject]
        public LogicSportsmen LogicSportsmen { get; set; }


        protected override void Start()
        {
            base.Start();

            view = gui.sportsmenAgency;

            view.OnUpdateContentOnShow_Callback = UpdateView;
            view.OnItemSelected_Callback = OnSportsmanSelected;

            // Any tab switch redraws, and UpdateView then picks content by the new active tab.
            view.onTabSwitchedCallback += (a) => { UpdateView(); };
            view.updateTimer += UpdateTimer;
            // Closing the window clears the selected item and the logic's sell slots through
            // DropSelection.
            view.OnHide_Callback += DropSelection;
            // These handlers sit on static events, which keep this presenter referenced until
            // OnDestroy removes them.
            StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += SportsmanTypeChangedEventOnEvent;
            StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>.Event += CharacterBirthEventOnEvent;
        }

        protected override void OnDestroy()
        {

            StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= SportsmanTypeChangedEventOnEvent;
            StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>.Event -= CharacterBirthEventOnEvent;
            base.OnDestroy();
        }

        public void DropSelection()
        {
            view.SetSelectedItem(null,false);
            logic.CleanUpSellSlots();
        }

        private void CharacterBirthEventOnEvent(Person person, bool restored, Destination destination)
        {
            // Redraws only while the window is visible, and only for sportsman births not flagged
            // as restored.
            if (view.isVisible &&
                person is PersonSportsman &&
                !restored)
            {
                UpdateView();
            }
        }

        private void SportsmanTypeChangedEventOnEvent(PersonSportsman personSportsman, SportsmanType sportsmanType)
        {
            if (view.isVisible)
            {
                UpdateView();
            }
        }

        private void UpdateTimer()
        {
            // Runs on each view timer tick; once SecondsToFinish reaches zero or below, the logic
            // refreshes the buy slots and the list is redrawn.
            view.textTime = PrintHelper.GetTimeString(logic.timerBuySlots.TimeSpan);
            if (logic.timerBuySlots.SecondsToFinish <= 0)
            {
                logic.RefreshBuySlots();
                UpdateView();
            }
        }

        public void ShowView()
        {
            view.Show();
        }

        #region Updaters

        public void UpdateView()
        {
            if (view.activeTab == 0)
            {
                UpdateSportsmen();
                UpdateSlotsSell();
            }
            else
            {
                // Leaving the sell tab drops any selected sportsman and cleans up sell slots
                // before showing the buy list.
                DropSelection();
                UpdateSlotsBuy();
            }
        }

        private void UpdateSportsmen()
        {
            var items = LogicSportsmen.GetSportsmenTypes(false);

            // The view list is resized first so that index i stays within view items for each type
            // returned.
            view.UpdateItemsCount(items.Count);

            var sportsmenItems = view.items;
            int i = 0;
            foreach (var item in items)
            {
                var viewItem = sportsmenItems[i];

                viewItem.idx = i;
                // Types currently training get their count wrapped in a color tag and a time icon;
                // e.g. count 3 gives "x3" either way, colored only while training.
                string iconText = item.isTraining ? "<color=#0080B0FF>x{0}</color>" : "x{0}";
                viewItem.text = string.Format(iconText, item.count);
                viewItem.sportType = item.sportsmanType;
                viewItem.showTimeIcon = item.isTraining;
                ++i;
            }
        }

        private void UpdateSlotsBuy()
        {
            // Switches the shared generic view to its "buy" sub-view; UpdateSlotsSell switches it
            // to "sell".
            view.genericView.IsolateSubView("buy");
            
            var viewList = view.slotsBuy;
            var slots = logic.slotsBuy;

            viewList.UpdateItemsCount(slots.Count);

            for (int i = 0; i < slots.Count; ++i)
            {
                var logicItem = slots[i];
                var viewItem = viewList.items[i];

                viewItem.icon = logicItem.type;
                viewItem.text = logicItem.name;
                viewItem.cost = logicItem.cost;
                viewItem.isSold = logicItem.isSold;
                // idx is the slot's position in logic.slotsBuy, which OnBuyClick passes back to
                // logic.Buy_Click.
                viewItem.idx = i;
                // Shows how many sportsmen of this type are in the Entering, Idle or
                // ExerciseComplete state.
                viewItem.count = LogicSportsmen.GetSportsmanCount(logicItem.type, null, PersonState.Entering,
                    PersonState.Idle, PersonState.ExerciseComplete);
                viewItem.OnClickCallback = OnBuyClick;
                viewItem.TimeOut_Callback = logic.BuyTimeOut;
            }
        }

        private void UpdateSlotsSell()
        {
            view.genericView.IsolateSubView("sell");

            var slots = logic.slotsSell;
            var availableCount = logic.slotsSellAvailable;

            // Only the first slotsSellAvailable logic slots are drawn, so slotsSell must hold at
            // least that many.
            view.slotsSell.UpdateItemsCount(availableCount);

            var viewList = view.slotsSell.items;
            for (int i = 0; i < availableCount; ++i)
            {
                var logicItem = slots[i];
                var viewItem = viewList[i];

                viewItem.unlockCost = logic.unlockSlotCost;
                viewItem.idx = i;
                viewItem.state = logicItem.state;
                viewItem.sportType = logicItem.sportsmanType;
                viewItem.price = logicItem.sportsmanType == SportsmanType.NONE ? 0 : logic.SportsmanPrice(logicItem.sportsmanType); // an empty slot has no price
                viewItem.timer = logicItem.timer;
                // The sell button shows only for a slot with no running timer that is not
                // complete, and the claim button only for a complete slot; e.g. a ticking slot
                // shows neither.
                viewItem.btnSellOn = logicItem.timer == null && !logicItem.complete;
                viewItem.btnClaimOn = logicItem.complete;
                // These callbacks go straight to the logic and, unlike OnBuyClick, do not redraw
                // here.
                viewItem.Sell_Callback = logic.Sell_Click;
                viewItem.TimeOut_Callback = logic.SellTimeOut;
                viewItem.Claim_Callback = logic.SellClaim_Click;
                viewItem.Unlock_Callback = logic.UnlockSell_Click;
            }
        }

        #endregion

        #region UI Callbacks

        /// <summary>
        /// Sends the chosen sportsman type to a sell slot through the logic, then redraws.
        /// </summary>
        public void OnSportsmanSelected(UIBaseViewListItem viewItem)
        {
            var sportsmenItem = viewItem as SportsmenViewItem;
            logic.SendSportsmanToSlot(sportsmenItem.sportType);
            UpdateView();
        }


        private void OnBuyClick(UIBaseViewListItem viewItem)
        {
            logic.Buy_Click(viewItem.idx);
            UpdateView();
        }

        #endregion

        /// <summary>
        /// Confirming the warning opens the logic's expand-members-limit flow.
        /// </summary>
        public void CannotAddSportsmanMessage()
        {
            gui.confirmWnd.OnCannotAddSportsmen("idCancel");
            gui.confirmWnd.OnConfirm = LogicSportsmen.ShowExpandMembersLimit;
        }

        /// <summary>
        /// Returns the view cached in Start, which is null before Start runs.
        /// </summary>
        protected override UIBaseView GetView()
        {
            return view;
        }
    }
}

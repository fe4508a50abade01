/*
 * Fills the daily bonus window from the daily bonus logic and turns clicks on day items into
 * unlock calls. The constructor wires the view's callbacks once: showing the window calls
 * UpdateView, a close by the user goes straight to the logic, and the timer text comes from the
 * injected next-day detector. A click unlocks that index in the logic and then redraws the whole
 * list, so the view is rebuilt from logic state rather than edited item by item.
 */
using System;
using GalraLio.MyGym.Core.Utils;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Quests;
using GalraLio.MyGym.Logic.Quests.DailyBonus;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.DailyBonus;
using static GalraLio.MyGym.View.UI.Icons;
using GalraLio.MyGym.View.UI.OverheadUI.Components.Juice;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using Debug = GalraLio.Debug;
using Object = UnityEngine.Object;
using GalraLio.MyGym.Utils;

namespace GalraLio.MyGym.Presentation.Quests
{
    public class PresentationDailyBonus : BasePresentationNested<DailyBonusLogic, PresentationQuests>
    {
        private DailyBonusView view;

        [Inject] public NextDayDetector NextDayDetector { get; set; }

        public PresentationDailyBonus(DailyBonusLogic logic, PresentationQuests parentFacade) : base(logic, parentFacade)
        {
            view = gui.dailyBonus;
            view.OnUpdateContentOnShow_Callback = UpdateView;
            view.OnClosedByUserClick_Callback = logic.OnCloseByUserClick;
            view.timer.textGetter = PrintTimeToNextDay;
        }

        public void UpdateView()
        {
            // When the level does not allow the bonus, the list is left as it was and only a HUD
            // refresh is requested.
            if (!logic.IsAvailableByLevel())
            {
                Debug.LogError("PresentationDailyBonus : not available for this level");
                gui.hud.RequestUpdateHUD();
                return;
            }

            view.btnCloseOn = logic.accepedByUser;
            // The loop below indexes view.items with the logic's indices, so the view count is set
            // to the logic's count first.
            view.UpdateItemsCount(logic.items.Length);
            for (int i = 0; i < logic.items.Length; i++)
            {
                var currItem = logic.items[i];
                var viewItem = view.items[i];
                viewItem.idx = i;
                viewItem.sprite = currItem.data.reward.GetSprite();
                viewItem.count = currItem.data.reward.value;
                viewItem.claimed = currItem.data.claimed;
                // Only the unclaimed item at logic.currentDay is marked current; once that day is
                // claimed it shows as claimed only.
                viewItem.current = i == logic.currentDay && !currItem.data.claimed;
                // Every seventh day is a super bonus while unclaimed: for i = 6, (6 + 1) % 7 == 0,
                // so day 7 qualifies, as do days 14 and 21.
                viewItem.superBonus = (i + 1) % 7 == 0 && !currItem.data.claimed;
                viewItem.dayNumber = i + 1;
                // Unclaimed days after the current one are grayed; unclaimed days before it are
                // neither gray nor current.
                viewItem.gray = i > logic.currentDay && !currItem.data.claimed;
                viewItem.OnClickCallback = OnItemClick;
            }
        }

        public void UpdateHUD()
        {
            gui.hud.RequestUpdateHUD();
        }

        public void OnItemClick(View.UI.Base.UIBaseViewListItem viewItem)
        {
            logic.Unlock(viewItem.idx);
            UpdateView();
        }

        private string PrintTimeToNextDay()
        {
            // Yields null when no detector is injected, otherwise the rounded time left until the
            // next day.
            return NextDayDetector?.TimeToNextDay().PrintTimeRounded();
        }
    }
}

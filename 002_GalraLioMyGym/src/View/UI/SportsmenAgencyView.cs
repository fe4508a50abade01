/*
 * Sportsmen agency window with a sell tab and a buy tab. On wake it finds both tab lists by alias,
 * sets their item roots, points this list's own item root at the sell list's items, hides every
 * item already placed under the buy list and names the two tab buttons. Every frame it calls
 * updateTimer.
 */
using System;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using JetBrains.Annotations;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmenAgencyView : UITabControlledList<SportsmenViewItem>
    {
        public SportsmenAgencyViewListSell slotsSell;
        public SportsmenAgencyViewListBuy slotsBuy;

        public Action updateTimer;

        /// <summary>
        /// Writes to the time element of the buy tab, not of this view.
        /// </summary>
        public string textTime { set { slotsBuy.genericView.SetText("time", value); } }

        protected void Awake()
        {
            base.Awake();
            slotsSell = genericView.GetComponent<SportsmenAgencyViewListSell>("sell");
            slotsSell.itemsRoot = slotsSell.genericView.GetTransform("itemsSell");
            itemsRoot = slotsSell.genericView.GetTransform("items");

            slotsBuy = genericView.GetComponent<SportsmenAgencyViewListBuy>("buy");
            slotsBuy.itemsRoot = slotsBuy.genericView.GetTransform("items");

            // Items placed under the buy list in the scene start hidden.
            foreach (Transform child in slotsBuy.itemsRoot)
            {
                child.gameObject.SetActive(false);
            }

            // The order sets the tab indices: 0 is sell and 1 is buy, which ShowBuyTab relies on.
            tabsGenericAliases = new string[] { "tabBtn_sell", "tabBtn_buy" };

            // The base wake runs a second time here, after tabsGenericAliases has been assigned.
            base.Awake();
        }

        public override WindowType Type { get { return new SportsmenAgency(); } }

        [UsedImplicitly]
        private void Update()
        {
            // An unset updateTimer logs an error on every frame while the window is active.
            if(this.updateTimer != null)
            {
                this.updateTimer();
            }
            else
            {
                Debug.LogError("updateTimer is null");
            }
        }

        /// <summary>
        /// Shows the window first, then switches to tab index 1, the buy tab.
        /// </summary>
        public void ShowBuyTab()
        {
            Show();
            SwitchTab(1);
        }
    }
}

/*
 * One sportsman offer in the agency buy list. Write-only properties set its icon, name, price,
 * count and sold state in named elements of the generic view.
 */
using System;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmenAgencyViewItemBuy : UIBaseViewListItem
    {
        public Action<int> TimeOut_Callback;

        public SportsmanType icon { set { SetIcon(value); } }
        public string text { set { genericView.SetText("name", value); } }
        public Cost cost { set { SetCost(value); } }
        public int count { set { genericView.SetText("count", value.ToString()); } }
        public bool isSold { set { SetIsSold(value); } }

        protected void Awake()
        {
            base.Awake();
        }

        void Start()
        {
        }

        private void SetIcon(SportsmanType value)
        {
            // Indexes the shared icon list by the type's numeric value, so that list's order must
            // match SportsmanType.
            var icon = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)value].sprite;
            genericView.SetSprite("icon", icon);
        }

        private void SetCost(Cost cost)
        {
            // Shows the coin or bucks icon only for single-currency costs. Any other cost type
            // shows neither icon, while the price text is still written.
            genericView.SetActive("buyCoinsIcon", cost.type == Cost.CostType.CoinsOnly);
            genericView.SetActive("buyBucksIcon", cost.type == Cost.CostType.BucksOnly);
            genericView.SetText("price", cost.value.ToString());
        }

        private void SetIsSold(bool value)
        {
            // A sold offer shows the sold marker and hides the buy button; an unsold one does the
            // reverse.
            genericView.SetActive("sold", value);
            genericView.SetActive("btnBuy", !value);
        }
    }
}

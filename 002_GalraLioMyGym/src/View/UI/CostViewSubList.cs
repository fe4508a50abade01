/*
 * Shows either what something costs or how long it has left, in one of two panels.
 * CostViewSubListMediator fills the view. One SetView overload shows the timer panel and stores
 * the ITimedProcess; Update redraws it every frame until TimeLeft reaches zero, then fires
 * onTimerFinished once. The other overload shows the resources panel, with one item per coin,
 * bucks or resource entry, each comparing the player's amount with the need. The mediator is
 * created on first access, and Awake relays its hint events through the view's own events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// List of cost items whose rows live under the resourcesPanel element.
    /// </summary>
    public class CostViewSubList : UIViewSubList<CostViewSubListItem>
    {
        public UnityEvent onTimerFinished = new UnityEvent();

        /// <summary>
        /// Non-null only while the timer panel is active. The cost overload of SetView clears it,
        /// and so does the timer running out.
        /// </summary>
        private ITimedProcess timedProcess;

        private CostViewSubListMediator mediatorInstance;
        /// <summary>
        /// Created on first access and then reused, so Awake and outside callers share one mediator
        /// and its subscriptions.
        /// </summary>
        public CostViewSubListMediator Mediator => mediatorInstance ?? (mediatorInstance = new CostViewSubListMediator(this));

        public event Action<StorableType, RectTransform> onShowHintRequest;
        public event Action onHideTooltipRequest;

        [UsedImplicitly]
        private void Awake()
        {
            itemsRoot = genericView.GetTransform("resourcesPanel");
            // Relays mediator events to the view's events; each invoke does nothing when no one
            // has subscribed.
            Mediator.onShowHintRequest += (type, transform) => onShowHintRequest?.Invoke(type, transform);
            Mediator.onHideTooltipRequest += () => onHideTooltipRequest?.Invoke();
        }

        [UsedImplicitly]
        private void Update()
        {
            if (timedProcess == null)
                return;

            UpdateTimerView();
            
            // The process is dropped before the event fires, so onTimerFinished fires once and a
            // listener may start a new timer through SetView.
            if (timedProcess.TimeLeft <= 0)
            {
                timedProcess = null;
                onTimerFinished.Invoke();
            }
        }
        
        private void UpdateTimerView()
        {
            // A null process shows zero time.
            var ts = TimeSpan.FromSeconds(timedProcess?.TimeLeft ?? 0);
            genericView.SetText("timeText", PrintHelper.GetTimeString(ts));
        }

        /// <summary>
        /// Nested, so it can set the view's private timedProcess and call UpdateTimerView.
        /// </summary>
        public class CostViewSubListMediator
        {
            private CostViewSubList view;

            public event Action<StorableType, RectTransform> onShowHintRequest;
            public event Action onHideTooltipRequest;

            public CostViewSubListMediator(CostViewSubList costViewSubList)
            {
                view = costViewSubList;
            }
            
            /// <summary>
            /// Switches to the timer panel and draws the time right away instead of waiting for the
            /// next Update.
            /// </summary>
            public void SetView(ITimedProcess timedProcess)
            {
                view.genericView.SetActive("resourcesPanel", false);
                view.genericView.SetActive("timerPanel", true);
                
                view.timedProcess = timedProcess;
                view.UpdateTimerView();
            }

            public void SetView(Cost cost, IPlayerProfileInteractionProvider profile)
            {
                view.genericView.SetActive("resourcesPanel", true);
                view.genericView.SetActive("timerPanel", false);
                // Clears any running timer, so Update stops and onTimerFinished will not fire for
                // it.
                view.timedProcess = null;

                KeyValuePair<StorableType, int>[] resourcePairs = null;
                int itemCount;
                // Slot count: coins or bucks take one slot, and each resource takes one. For
                // example, ResourcesAndCoins with two resources gives 3.
                switch (cost.type)
                {
                    case Cost.CostType.None: 
                        itemCount = 0; 
                        break;
                    case Cost.CostType.CoinsOnly: 
                        itemCount = 1; 
                        break;
                    case Cost.CostType.BucksOnly:
                        itemCount = 1;
                        break;
                    case Cost.CostType.ResourcesOnly: 
                        resourcePairs = cost.resources.ToArray();
                        itemCount = cost.resources.Count; 
                        break;
                    case Cost.CostType.ResourcesAndCoins:
                        resourcePairs = cost.resources.ToArray();
                        itemCount = cost.resources.Count + 1;
                        break;
                    // An unknown cost type throws after the panels were already switched.
                    default: throw new ArgumentOutOfRangeException();
                }

                view.UpdateItemsCount(itemCount);
                
                // SetResource adds hint listeners on every call, so ClearHintCallbacks runs on
                // each item before rebinding. Coin and bucks slots get no listeners added.
                foreach (var item in view.items)
                    item.ClearHintCallbacks();
                
                for (var i = 0; i < itemCount; i++)
                {
                    var itemView = view[i];

                    // Slot 0 holds coins or bucks unless the cost is resources only, which shifts
                    // resources by one. In the example above, i=1 and i=2 read resourcePairs[0]
                    // and [1]. CoinsOnly and BucksOnly have one slot, so the null resourcePairs is
                    // never indexed.
                    if (cost.type != Cost.CostType.ResourcesOnly && i == 0)
                    {
                        if (cost.type == Cost.CostType.BucksOnly)
                            SetBucks(itemView, cost.value, profile);
                        else
                            SetCoins(itemView, cost.value, profile);
                    }
                    else
                    {
                        var resourceIndex = cost.type == Cost.CostType.ResourcesOnly ? i : i - 1;
                        SetResource(itemView, resourcePairs[resourceIndex], profile);
                    }
                }
            }

            /// <summary>
            /// Shows have/need for one resource and, when short, the bucks price of the missing
            /// units.
            /// </summary>
            private void SetResource(CostViewSubListItem itemView, KeyValuePair<StorableType, int> resource, IPlayerProfileInteractionProvider profile)
            {
                var haveCount = profile.storage.GetResourcesCount(resource.Key);
                var needCount = resource.Value;
                
                var missing = resource.Value - profile.storage.GetResourcesCount(resource.Key);
                // Per-unit bucks price times the shortfall, floored at zero. Need 5, have 2 and a
                // unit price of 4 give 12.
                var bucksForMissing = DataTables.instance.resourceShop[resource.Key.Id].bucks * Mathf.Max(0, missing);
                
                
                var enough = haveCount >= needCount;
                
                var colorGood = "#B0E727FF";
                var colorBad = "red";
                var colorGray = "#333333";
                
                var countColor = enough ? colorGood:colorBad;
                var oColor = enough ? Color.black : Color.white;

                // Unity rich text. When there is enough, the whole have/need uses colorGood.
                // Otherwise have is in red inside a colorGray have/need, so 2/5 shows a red 2
                // followed by a gray /5.
                var text = enough ? 
                    string.Format("<color={0}>{1}/{2}</color>", countColor, haveCount, needCount) : 
                    string.Format("<color={3}><color={0}>{1}</color>/{2}</color>", countColor, haveCount, needCount, colorGray);
                

                itemView.genericView.GetComponent<Outline>("itemCount").effectColor = oColor;

                itemView.genericView.SetSprite("itemIcon", Storable.GetIcon(resource.Key));
                itemView.genericView.SetText("itemCount", text);
                itemView.genericView.SetActive("goalReachedPanel", enough);
                itemView.genericView.SetActive("fitbucksCostPanel", !enough);
                itemView.genericView.SetText("fitbucksCostText", bucksForMissing.ToString());
                
                // The lambdas capture resource.Key, so each hint names this item's resource.
                itemView.startHint.AddListener(item => onShowHintRequest?.Invoke(resource.Key, (RectTransform)item.transform));
                itemView.endHint.AddListener(item => onHideTooltipRequest?.Invoke());
            }
            
            /// <summary>
            /// Bucks slot: the need is shown in gray without the owned amount. When the player has
            /// too few, the cost panel shows the full count, not the difference.
            /// </summary>
            private void SetBucks(UIGenericMonoBehaviour itemView, int count, IPlayerProfileInteractionProvider profile)
            {
                var coins = SingletonResource<GUICollections>.instance.commonIcons.array[0];
                var enough = profile.fitBucks >= count;
                var oColor = Color.white;

                var text = string.Format("<color={2}>{0}</color>", count, count, "#333333");

                itemView.genericView.GetComponent<Outline>("itemCount").effectColor = oColor;

                itemView.genericView.SetSprite("itemIcon", coins);
                itemView.genericView.SetText("itemCount", text);
                itemView.genericView.SetActive("goalReachedPanel", enough);
                itemView.genericView.SetActive("fitbucksCostPanel", !enough);
                itemView.genericView.SetText("fitbucksCostText", count.ToString());
            }

            private void SetCoins(UIGenericMonoBehaviour itemView, int count, IPlayerProfileInteractionProvider profile)
            {
                var current = profile.coins;
                var needed = count;
                // Negative when there is enough, but the converted value then sits in the hidden
                // cost panel. Have 300 and need 500 converts 200 coins.
                var missing = needed - current;
                var bucksCount = CurrencyExchange.CoinsToFitBucks(missing);
                
                var enough = current >= needed;
                
                var colorGood = "#B0E727FF";
                var colorBad = "red";
                var colorGray = "#333333";
                
                var countColor = enough ? colorGood:colorBad;
                var oColor = enough ? Color.black : Color.white;

                var text = enough ? 
                    string.Format("<color={0}>{1}/{2}</color>", countColor, current, needed) : 
                    string.Format("<color={3}><color={0}>{1}</color>/{2}</color>", countColor, current, needed, colorGray);
                
                itemView.genericView.GetComponent<Outline>("itemCount").effectColor = oColor;
                itemView.genericView.SetSprite("itemIcon", SingletonResource<GUICollections>.instance.GetSpriteCoins());
                itemView.genericView.SetText("itemCount", text);
                itemView.genericView.SetActive("goalReachedPanel", enough);
                itemView.genericView.SetActive("fitbucksCostPanel", !enough);
                itemView.genericView.SetText("fitbucksCostText", bucksCount.ToString());
                
                itemView.genericView.GetComponent<Text>("itemCount").fontSize = 40;
            }
        }
    }
}

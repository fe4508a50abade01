/*
 * One slot item in the sportsmen agency sell list. The item has "empty", "locked" and "sell"
 * sub-views, and the state setter isolates one of them. Write-only properties push values into
 * named elements of the sell or locked sub-view. Sell, claim and unlock clicks and timer expiry
 * are reported outward through Action<int> callbacks that carry the item's idx. Awake looks up the
 * sub-views, so the setters that use them work only after it has run. Update polls the timer each
 * frame and reports expiry once.
 */
using System;
using UnityEngine;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data.SportAgency;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI {
    public class SportsmenAgencyViewItemSell : UIBaseViewListItem {

        /// <summary>
        /// Assigned by the owning screen; when a callback is missing, the event is only logged as
        /// an error and otherwise dropped.
        /// </summary>
        public Action<int> Sell_Callback;
        public Action<int> Claim_Callback;
        public Action<int> TimeOut_Callback;
        public Action<int> Unlock_Callback;

        private SportsmanType _sportType;
        private TimerFloat _timer;

        private UIGenericView sellView;
        private UIGenericView lockView;

        // Публичные свойства

        public SportsmanType sportType {
            get {return _sportType; } 
			// The icon is updated before the field is stored; for NONE, SetIcon returns early and
			// the previous sprite stays in the element.
			set { SetIcon(value); _sportType = value; }
		}

		public SportAgencySellSlot.State state {
			set { SetState(value); }
        }
		public bool btnSellOn {
			set { sellView.SetActive("btnSell", value); }
        }
		public bool btnClaimOn {
			// The claim button and the "isSold" marker are always shown or hidden together.
			set { sellView.SetActive("btnClaim", value); isSold = value; }
        }
		public int price {
			set { 
                // Shown with a leading plus, e.g. 150 becomes "+150"; the unlock cost in the
                // locked view has no sign.
                sellView.SetText("price", "+"+value.ToString());
            }
		}

		public Cost unlockCost {
			set { SetUnlockCost(value); }
		}

        public TimerFloat timer {
            get { return _timer; }
            set {
                    _timer = value;
                    // Assigning a timer shows the timer image and assigning null hides it, so the
                    // image always matches whether a timer is held.
                    timerOn = _timer != null;
                }
        }

        private bool timerOn {
            set { sellView.SetActive("imgTimer", value); }
        }
        
        private bool isSold {
            set { sellView.SetActive("isSold", value); }
        }

        // Awake

        void Awake() {
            // Both sub-views are looked up by name here; the setters, SetIcon and SetUnlockCost
            // all rely on these fields.
            lockView = genericView.GetSubView("locked");
            sellView = genericView.GetSubView("sell");
            sellView.SetButtonCallback("btnSell", OnSellClick);
            sellView.SetButtonCallback("btnClaim", OnClaimClick);
            lockView.SetButtonCallback("btnUnlock", OnUnlockClick);
        }

        private void SetUnlockCost(Cost cost) {
            lockView.SetText("price", cost.value.ToString());
        }

        private void OnSellClick() {
            if (Sell_Callback!=null) {
                Sell_Callback(idx);
            } else {
                Debug.LogError("Sell_Callback is null");
            }
        }

        private void OnClaimClick() {
            if (Claim_Callback!=null) {
                Claim_Callback(idx);
            } else {
                Debug.LogError("Claim_Callback is null");
            }
        }

        private void OnUnlockClick() {
            if (Unlock_Callback!=null) {
                Unlock_Callback(idx);
            } else {
                Debug.LogError("Unlock_Callback is null");
            }
        }

        /// <summary>
        /// Any state other than Empty, Locked and Sell leaves the currently isolated sub-view
        /// unchanged.
        /// </summary>
        private void SetState(SportAgencySellSlot.State state) {
            switch(state) {
                case SportAgencySellSlot.State.Empty:
                    genericView.IsolateSubView("empty");
                    break;
                case SportAgencySellSlot.State.Locked:
                    genericView.IsolateSubView("locked");
                    break;
                case SportAgencySellSlot.State.Sell:
                    genericView.IsolateSubView("sell");
                    break;
                default:
                    break;
            }
        }

        private void SetIcon(SportsmanType value) {
            if (value == SportsmanType.NONE) return; // an empty slot has no sportsman and no icon
            // The enum value is used as an index into the icon list, as in the other sportsman
            // views.
            var sprite = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)value].sprite;
            sellView.SetSprite("icon", sprite);
        }

        void Update() {
            // The timer is cleared before the callback runs, so expiry fires only once and the
            // setter also hides the timer image; a later timer must be assigned again to re-arm
            // it.
            if (timer != null && timer.SecondsToFinish == 0) {
                timer = null;
                if (TimeOut_Callback != null) {
                    TimeOut_Callback(idx);
                } else {
                    Debug.LogError("TimeOut_Callback is NULL");
                }

            }
        }
    }
}

/*
 * One order slot of the juice screen. Awake looks up the icon, claim, skip and unlock controls by
 * alias in the generic view and wires the buttons, and OnDestroy unwires them. Claim and skip
 * raise events carrying idx, so one listener can serve every slot, while unlock calls a plain
 * callback without the index. The property setters pass the timer, skip cost and arrow state to
 * named child elements.
 */
using JetBrains.Annotations;
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Juice
{
    [RequireComponent(typeof(UIGenericView))]
    public class MakeJuiceOrderItemView :
        UIGenericMonoBehaviour
    {
        [HideInInspector]
        public int idx;

        [HideInInspector]
        public Action OnClickUnlockCallback;

        [HideInInspector]
        public Image icon;

        [HideInInspector]
        public Button btn;

        [HideInInspector]
        public Text btnText;

        [HideInInspector]
        public Button btnUnlock;

        [HideInInspector]
        public Text txtUnlockPrice;

        [HideInInspector]
        public Button btnSkip;

        public event Action<int> Claimed;
        public event Action<int> Skiped;

        public string txtTimer
        {
            set {
                genericView.SetText("txtTimer", value);
            }
        }

        public int txtSkipCost
        {
            set {
                SetSkipCost(value);
            }
        }

        public bool orderArrowEnable
        {
            set {
                genericView.SetActive("orderArrow", value);
            }
        }

        [UsedImplicitly]
        void Awake()
        {
            icon = genericView.GetComponent<Image>("icon");
            btn = genericView.GetComponent<Button>("btn");
            btnText = btn.gameObject.GetComponentInChildren<Text>();
            btnUnlock = genericView.GetComponent<Button>("btnUnlock");
            btnSkip = genericView.GetComponent<Button>("btnSkip");
            txtUnlockPrice = genericView.GetComponent<Text>("txtUnlockPrice");
            btn.onClick.AddListener(OnClaimClick);
            btnSkip.onClick.AddListener(OnSkipClick);
            btnUnlock.onClick.AddListener(OnBtnUnlockClick);

            // The arrow starts hidden; MakeJuiceView.UpdateArrows turns it on for one empty slot
            // during a drag.
            orderArrowEnable = false;
        }

        void OnDestroy()
        {
            btn.onClick.RemoveListener(OnClaimClick);
            btnSkip.onClick.RemoveListener(OnSkipClick);
            btnUnlock.onClick.RemoveListener(OnBtnUnlockClick);
        }

        void OnClaimClick()
        {
            Claimed?.Invoke(idx);
        }

        void OnSkipClick()
        {
            Skiped?.Invoke(idx);
        }

        void OnBtnUnlockClick()
        {
            if (OnClickUnlockCallback != null) {
                OnClickUnlockCallback();
            }
            else {
                Debug.LogError("MakeJuiceOrderItemView OnClickUnlockCallback == NULL");
            }
        }

        void SetSkipCost(int cost)
        {
            // A positive cost shows the bucks icon with the formatted amount; zero or below hides
            // the icon and shows the localized free text instead.
            if (cost > 0) {
                genericView.SetActive("bucksIcon", true);
                genericView.SetText("txtSkipCost", PrintHelper.FormatCurrencyAmount(cost));
            }
            else {
                genericView.SetActive("bucksIcon", false);
                genericView.SetText("txtSkipCost", Loc.Get("idFree"));
            }
        }
    }
}

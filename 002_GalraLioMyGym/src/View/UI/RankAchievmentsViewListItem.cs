/*
 * One rank achievement row. Write-only properties push the title, texts, progress, icon, reward
 * and visibility flags into named elements of the generic view. Both claim buttons report this
 * row's index through OnClaim_Callback.
 */
using System;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class RankAchievmentsViewListItem : UIBaseViewListItem
    {
        public UIHintBehaviour hint;
        public Action<int> OnClaim_Callback;

        /// <summary>
        /// Each setter below only writes to the view; none of these values can be read back.
        /// </summary>
        public string title { set { genericView.SetText("txtTitle", value); } }
        public string subTitle { set { genericView.SetText("txtSubTitle", value); } }
        public string steps { set { genericView.SetText("txtSteps", value); } }
        public float progress { set { genericView.SetSliderValue("progress", value); } }
        public Sprite icon { set { genericView.SetSprite("icon", value); } }
        public int reward { set { genericView.SetText("reward", value.ToString()); } }
        
        
        /// <summary>
        /// The small and the large claim button are always shown or hidden together.
        /// </summary>
        public bool claimOn { set
        {
            genericView.SetActive("btnClaim", value);
            genericView.SetActive("bigBtnClaim", value);
        } }
        public bool progressOn { set { genericView.SetActive("progress", value); } }
        public bool completedOn { set { genericView.SetActive("completed", value); } }
        public bool dbgOn { set { genericView.SetActive("dbg", value); } }

        /// <summary>
        /// Binds both claim buttons once at wake and hides the debug element by default.
        /// </summary>
        void Awake()
        {
            // Takes the first UIHintBehaviour on this object or its children, replacing any value
            // assigned in the inspector.
            hint = GetComponentInChildren<UIHintBehaviour>();
            genericView.SetButtonCallback("btnClaim", OnCliam);
            genericView.SetButtonCallback("bigBtnClaim", OnCliam);

            dbgOn = false;
        }

        /// <summary>
        /// Passes the inherited idx so the receiver knows which row was claimed. When no callback
        /// is set, the click only logs an error.
        /// </summary>
        private void OnCliam()
        {
            if (OnClaim_Callback != null)
                OnClaim_Callback(idx);
            else
                Debug.LogError("RankAchievmentsViewListItem OnClaim_Callback == null");
        }
    }
}

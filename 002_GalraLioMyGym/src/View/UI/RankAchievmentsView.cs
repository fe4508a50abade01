/*
 * Window listing rank achievements, with a completed-count line and the rank name. On wake it
 * finds the items sub-view, destroys the children already placed there in the scene and takes the
 * list component that fills it. On start it sets the child scroll rect's normalized position to
 * (1, 1), the top right of its content.
 */
using GalraLio.MyGym.Data;
using System;
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI
{
    public class RankAchievmentsView : UIBaseView
    {
        public GameObject hq;

        public UIGenericView itemsView { get; private set; }
        public RankAchievmentsViewList list { get; private set; }
        /// <summary>
        /// Setter only: writes the localized AchievementsCompleted text, a space, then the value,
        /// e.g. "5/10" is appended after the label.
        /// </summary>
        public string completedRatio { set { genericView.SetText("completed", Loc.Get("AchievementsCompleted") + " " + value); } }
        public string rankName { set { genericView.SetText("rankName", value); } }

        protected void Awake()
        {
            base.Awake();
            // The items sub-view is emptied before the list takes over, so only items the list
            // creates appear there.
            itemsView = this.genericView.GetSubView("items");
            itemsView.DestroyChildren();
            list = this.genericView.GetComponent<RankAchievmentsViewList>("items");
        }
        protected void Start()
        {
            base.Start();
            GetComponentInChildren<ScrollRect>().normalizedPosition = Vector2.one;
        }
        public override WindowType Type { get { return new RankAchievements(); } }

        /// <summary>
        /// Sets only the x of the items' anchored position to 0 and keeps its y.
        /// </summary>
        public void UglyHackFixLayout()
        {
            var rt = itemsView.transform as RectTransform;
            rt.anchoredPosition = new Vector2(0, rt.anchoredPosition.y);
        }
    }
}

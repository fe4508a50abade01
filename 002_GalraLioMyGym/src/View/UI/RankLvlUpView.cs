/*
 * Window announcing a new rank and its reward. Its claim button hides the window and then calls
 * OnClaim if it is set.
 */
using System;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI
{
    public class RankLvlUpView : global::GalraLio.MyGym.View.UI.Base.UIBaseView
    {
        public Action OnClaim;

        /// <summary>
        /// Both setters write the number as plain text, e.g. 250 becomes "250".
        /// </summary>
        public int reward { set { genericView.SetText("reward", value.ToString()); } }
        public int rank { set { genericView.SetText("rank", value.ToString()); } }

        protected void Awake()
        {
            base.Awake();
            genericView.SetButtonCallback("claim", OnClaimClic);
        }

        public override WindowType Type { get { return new RankLvlUp(); } }

        private void OnClaimClic()
        {
            // Hide is called before OnClaim, so the callback runs with this window already asked
            // to hide.
            Hide();
            if (OnClaim != null)
                OnClaim();
        }
    }
}

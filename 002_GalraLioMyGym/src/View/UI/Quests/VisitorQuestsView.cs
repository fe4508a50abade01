/*
 * Lists visitor quest items under the default items root and runs an optional live-update callback
 * once per frame in LateUpdate. It also exposes the visitor count text and two inspector colours.
 */
#region

using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

#endregion

namespace GalraLio.MyGym.View.UI.Quests {
	public class VisitorQuestsView : UIBaseViewList<VisitorQuestsViewItem> {
		protected void Awake() {
			base.Awake();

			// Set after base Awake so that the list places items under the default root.
			itemsRoot = DefaultItemsRoot();
		}

		public override WindowType Type {
			get { return new VisitorQuests(); }
		}

		#region Sub elements

		public string txtVisitorCount {
			set { genericView.SetText("TxtVisitorCount", value); }
		}

		#endregion

		private void LateUpdate() {
			// Call creator list update after all users positions updates
			if (OnLiveUpdate_Callback != null) {
				OnLiveUpdate_Callback();
			}
		}

		public Color enabledColor;

		public Color emptyColor;

		[HideInInspector]
		public OnLiveUpdate_Delegate OnLiveUpdate_Callback;
	}
}

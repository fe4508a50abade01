/*
 * Sportsmen list window. It shows a count text and, after the base Awake, places its
 * SportsmenViewItem rows under the default items root.
 */
using UnityEngine;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI {
    public class SportsmenView : UIBaseViewList<SportsmenViewItem> {

        public string sportsmenCount {
            set { genericView.SetText("count", value); }
        }

        protected new void Awake() {
            base.Awake();
            itemsRoot = DefaultItemsRoot();
        }

        public override WindowType Type {
			// A new SportsmansList object is created on every read of Type.
			get { return new SportsmansList(); }
		}
    }
}

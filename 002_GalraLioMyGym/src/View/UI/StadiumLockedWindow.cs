/*
 * Feature-locked window for the stadium; it differs from its base only by reporting the
 * StadiumLocked window type.
 */
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI {
	public class StadiumLockedWindow : FeatureLockedWindow {

		public override WindowType Type {
			get { return new StadiumLocked(); }
		}
	}
}

using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Services;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Messages;
using GalraLio.MyGym.Core.Messages;
using GalraLio.MyGym.Data.Commands;
using GalraLio.MyGym.Logic.Inventory;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI {
	/// <summary>
	/// Supplies only its window type. All locked-feature behaviour comes from FeatureLockedWindow.
	/// </summary>
	public class StadiumLockedWindow : FeatureLockedWindow {

		public override WindowType Type {
			get { return new StadiumLocked(); }
		}
	}
}

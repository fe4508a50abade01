/*
 * Carries the starting customization type and the room that GymCustomizeWindow applies to its view
 * model.
 */
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.Customize
{
	public class GymCustomizeWindowOptions : IWindowOptions
	{
		public GymCustomizationType Type { get; set; }
		public RoomType Room { get; set; }
	}
}

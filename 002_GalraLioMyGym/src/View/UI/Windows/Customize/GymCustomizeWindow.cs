/*
 * Window that hosts GymCustomizeViewModel. Its options set the room and the starting tab, and the
 * default is floor painting. On start it puts the HUD into Customize mode and disables selections.
 * Before closing it restores the previous HUD mode and re-enables selections.
 */
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.Customize
{
	public class GymCustomizeWindow : Window<GymCustomizeViewModel, GymCustomizeWindowOptions>
	{
		private static int delay;
		
		public override WindowType Type => new GymCustomize();
		public override LeanTweenType? TweenType => LeanTweenType.notUsed;
		protected override bool NeedInitDealy => true;
		protected override GymCustomizeWindowOptions DefaultOptions => new GymCustomizeWindowOptions {Type = GymCustomizationType.FloorPainting};

		protected override void ParseOptions(GymCustomizeWindowOptions opts)
		{
			ViewModel.Room = opts.Room;
			// Setting the tab creates and starts the matching customization mode.
			ViewModel.CurrentTab = (int) opts.Type;
		}

		protected override void Start()
		{
			base.Start();
			guiRoot.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUD.HUDMode.Customize);
			ViewModel.SetSelectionsAllowedTo(false);
		}

		public override void BeforeClose()
		{
			guiRoot.hud.ModeSelectStrategy.SetPreviousMode();
			ViewModel.SetSelectionsAllowedTo(true);
		}
	}
}

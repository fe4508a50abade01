namespace GalraLio.MyGym.View.UI.Windows.Customize
{
	/// <summary>
	/// The customize window's modes; the value is the window's tab index. Error is the mode of no
	/// customization (the null mode).
	/// </summary>
	public enum GymCustomizationType
	{
		Error = -1,
		FloorPainting = 0,
		WallPainting = 1,
	}
}

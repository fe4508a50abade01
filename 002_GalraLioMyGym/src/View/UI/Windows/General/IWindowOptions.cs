namespace GalraLio.MyGym.View.UI.Windows.General
{
    /// <summary>
    /// Marker for the options a window is opened with (WindowWithOptionsRequest); each window
    /// casts them to its own options type.
    /// </summary>
    public interface IWindowOptions
    {
    }
}

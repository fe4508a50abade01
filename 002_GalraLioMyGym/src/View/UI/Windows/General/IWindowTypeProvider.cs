namespace GalraLio.MyGym.View.UI.Windows.General
{
    /// <summary>
    /// A view that tells which window type it is; GUIRoot registers such views with the window
    /// manager under that type.
    /// </summary>
    public interface IWindowTypeProvider
    {
        WindowType Type { get; }
    }
}

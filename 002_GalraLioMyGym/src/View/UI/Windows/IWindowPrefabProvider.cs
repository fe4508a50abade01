using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
    /// <summary>
    /// Gives the window prefab (from Resources "Windows") that the window manager instantiates
    /// for a window type.
    /// </summary>
    public interface IWindowPrefabProvider
    {
        Window GetWindowById(WindowType id);
    }
}

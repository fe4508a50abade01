using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Logic.Configs
{
    /// <summary>
    /// Which windows are under an A/B test and which variant key the player gets for one; the
    /// window prefab provider picks the prefab of that variant.
    /// </summary>
    public interface IAbTester
    {
        bool IsWindowTesting(WindowType id);
        string GetWindowKey(WindowType id);
    }
}

using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Career.Views.UI.Windows
{
    /// <summary>
    /// The sport events map, opened from the HUD button, by tutorial steps and by PlayMaker as
    /// PlayMakerWindowType.EventMapWindow.
    /// </summary>
    public class EventMapWindowType : WindowType
    {
    }
}

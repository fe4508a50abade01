/*
 * Empty options type, so the daily quests window takes no parameters.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
    public class DailyQuestsWindowOptions : IWindowOptions
    {
    }
}

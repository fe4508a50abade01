using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Career.Views.UI.Windows
{
    /// <summary>
    /// How the events map opens: on the event with this id, and whether the first careerist is
    /// picked for it.
    /// </summary>
    public class EventMapWindowOptions : IWindowOptions
    {
        public string EventToOpen { get; set; }
        public bool SelectFirstSportsmen { get; set; }
    }
}

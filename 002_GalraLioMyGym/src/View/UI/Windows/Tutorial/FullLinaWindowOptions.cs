/*
 * Options for FullLinaWindow; left unset, the text id is null and every flag is false.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
    public class FullLinaWindowOptions : IWindowOptions
    {
        public string TextLocId { get; set; }
        public bool IsWelcomeWindow { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool ShowBackground { get; set; }
    }
}

/*
 * Options for the Lina hint window: a localization id and a right alignment flag.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
    public class LinaHintWindowOptions : IWindowOptions
    {
        public string LocId { get; set; }
        public bool RightAlignment { get; set; }
    }
}

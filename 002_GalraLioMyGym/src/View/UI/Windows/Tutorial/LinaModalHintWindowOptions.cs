/*
 * Options for LinaModalHintWindow; by default there is no modal mode, no OK button and null text
 * ids.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
    public class LinaModalHintWindowOptions : IWindowOptions
    {
        public bool ModalMode { get; set; }
        public string HeaderLocId { get; set; }
        public string MessageLocId { get; set; }
        public bool ShowOkButton { get; set; }
    }
}

using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows
{
    /// <summary>
    /// Santa's shop, opened by a tap on Santa; it opens on its first tab, the event's decor.
    /// </summary>
    public class SantaWindow : Window<SantaWindowViewModel>
    {
        public override WindowType Type => new Santa();

        public override void ShowWithOptions(IWindowOptions options)
        {
            base.ShowWithOptions(options);
            ViewModel.SwitchToTab(0);
        }
    }
}

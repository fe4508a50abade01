/*
 * Declares the Merry Christmas window with the plain WindowViewModel and no options of its own.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    public class ChristmasMerryChristmasWindow : Window<WindowViewModel>
    {
        public override WindowType Type => new ChristmasMerryChristmas();
    }
}

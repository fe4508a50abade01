/*
 * Window bound to StyleWindowViewModel whose type is reported as a new Style instance.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class StyleWindow : General.Window<StyleWindowViewModel>
    {
        public override WindowType Type
        {
            get { return new Style(); }
        }
    }
}

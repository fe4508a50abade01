/*
 * HUD button that dispatches a window request on click, using the subclass's window type and its
 * optional options, but only while this component is enabled.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public abstract class HudWindowOpener : HudButton
    {
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        public abstract WindowType Type { get; }
        public virtual IWindowOptions Options {get;set;}

        protected override void OnClick()
        {
            if (enabled)
            {
                WindowWithOptionsRequest.Dispatch(Type, Options);
            }
        }
    }
}

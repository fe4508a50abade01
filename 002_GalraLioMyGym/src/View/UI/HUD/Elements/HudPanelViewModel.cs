/*
 * Base for panel view models. It holds a back-reference to the panel, which HudPanel<T> assigns in
 * its Start and which is null before then.
 */
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using View = strange.extensions.mediation.impl.View;
    public abstract class HudPanelViewModel : View
    {
        public HudPanel Panel { get; set; }
    }
}

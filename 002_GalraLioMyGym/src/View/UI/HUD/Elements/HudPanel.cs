/*
 * Panels that start hidden and are toggled with Show and Hide. The generic variant links itself to
 * a view model component of the given type on the same GameObject.
 */
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using View = strange.extensions.mediation.impl.View;
    public abstract class HudPanel : View
    {

        protected override void Start()
        {
            base.Start();

            // Start only runs on an active object, so a panel must begin active in the scene and
            // hides itself here.
            Hide();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
    }

    public abstract class HudPanel<T> : HudPanel where T : HudPanelViewModel
    {
        protected T ViewModel;

        protected override void Start()
        {
            base.Start();
            // Runs after the base Start has already hidden the panel. If no T is attached,
            // GetComponent returns null and the next line throws.
            ViewModel = GetComponent<T>();
            ViewModel.Panel = this;
        }
    }
}

/*
 * Button that toggles the debug view and hides itself while that view is open. When the debug view
 * reports it was hidden, it asks HudElement to re-evaluate its visibility.
 */
using strange.extensions.command.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine.UI;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class CheatsHudButton : HudButton
    {
        protected override bool CanBeEnabled { get { return false; } }

        [EditorAssigned, SerializeField]
        protected GameObject noSaveIndicator;

        protected override void OnClick()
        {
            base.OnClick();

            DbgView dbgView = Gui.dbgView;
            dbgView.gameObject.SetActive(!dbgView.gameObject.activeSelf);

            // The button's own active state is the inverse of the debug view's, so opening the
            // view hides the button.
            gameObject.SetActive(!dbgView.gameObject.activeSelf);

            Gui.dbgView.onHide += OnHide;
        }

        private void OnHide()
        {
            TryShow(true);
            // OnHide unsubscribes itself when it runs, so each subscription fires at most once.
            Gui.dbgView.onHide -= OnHide;
        }
    }
}

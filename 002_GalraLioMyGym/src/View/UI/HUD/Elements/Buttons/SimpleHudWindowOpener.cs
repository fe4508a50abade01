/*
 * Window opener set up in the Inspector. The window type is chosen by type name and a new instance
 * is created on each read. Two flags decide whether the button stays enabled while the HUD is in
 * window mode.
 */
using JetBrains.Annotations;
using GalraLio.Shared.Utils;
using GalraLio.Shared.Utils.TypeProperty;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class SimpleHudWindowOpener : HudWindowOpener
    {
        [TypeSelect(typeof(WindowType))]
        [SerializeField]
        private string windowType;

        [SerializeField, EditorAssigned]
        protected bool hiddenOnWindowShow;

        [SerializeField, EditorAssigned]
        protected bool visibleInModalMode;

        public override WindowType Type
        {
            get { return TypeHelper.CreateInstanceOf<WindowType>(windowType); }
        }

        /// <summary>
        /// Example: hiddenOnWindowShow true, visibleInModalMode false and window mode on give
        /// false. Every other combination gives true.
        /// </summary>
        protected override bool CanBeEnabled => visibleInModalMode || !Hud.wndMode || !hiddenOnWindowShow;
    }
}

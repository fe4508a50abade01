/*
 * Base class for HUD widgets that decides whether each one may be visible. TryShow combines the
 * requested state with the inspector-set HUD modes, game modes, suspension, sliding-panel rule and
 * minimum level, then consults the subclass through CanBeEnabled. ForceShow applies the result
 * through a UIAnimator when one is present, or else by toggling the GameObject. It then notifies
 * subclasses through OnElementShown.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    public abstract class HudElement : strange.extensions.mediation.impl.View
    {
        /// <summary>
        /// Hud and Gui are found lazily by Check from the parent hierarchy, so they stay null until
        /// the first TryShow.
        /// </summary>
        protected HUD Hud;
        protected GUIRoot Gui;

        private UIAnimator animator;

        private bool isSuspended;

        [UsedImplicitly, EditorAssigned, EnumFlags, SerializeField]
        protected GameMode gameModes;

        [SerializeField, EnumFlags, EditorAssigned]
        protected HUDMode hudModes;

        [SerializeField, EditorAssigned]
        private bool suspendOnTutorial;

        [SerializeField, EditorAssigned]
        protected bool hideWhenSlidingPanelActive;

        [EditorAssigned, SerializeField]
        protected int minLevel;

        public bool SuspendOnTutorial
        {
            get { return suspendOnTutorial; }
        }

        public bool IsSuspended
        {
            get { return isSuspended; }
            // Suspending hides the element immediately. Clearing suspension shows nothing until
            // TryShow runs again.
            set
            {
                isSuspended = value;

                if (value)
                    ForceShow(false);
            }
        }

        protected virtual bool CanBeEnabled
        {
            get
            {
                return true;
            }
        }

        private void Check()
        {
            // Caching stops once a HUD parent has been found. If none is found, the lookups repeat
            // on every call.
            if (Hud != null)
                return;

            Hud = GetComponentInParent<HUD>();
            Gui = GetComponentInParent<GUIRoot>();
            animator = GetComponent<UIAnimator>();
        }

        public void TryShow(bool value)
        {      
            Check();

            var isFine = value;
            var currentGameMode = Gui.Game.IsInMainMode ? GameMode.Main : GameMode.Room;

            // Both mode fields are flag sets. The element passes only if its masks share a bit
            // with the current HUD mode and with Main or Room; for example, a game-mode mask of
            // Main alone fails in a room.
            isFine &= (hudModes & Hud.Mode) != 0;
            isFine &= (gameModes & currentGameMode) != 0;
            isFine &= !IsSuspended;
            isFine &= !hideWhenSlidingPanelActive || !Hud.IsSomeBottomSlidingPanelActive;
            isFine &= Gui.PlayerProfile.level >= minLevel;

            // CanBeEnabled is read only after every other check passes, so side effects in
            // subclass getters run only in that case.
            if (isFine)
                isFine &= CanBeEnabled;

            ForceShow(isFine);
        }

        public void ForceShow(bool value)
        {
            // Unity's overloaded null test, which is false once the object has been destroyed.
            if (!gameObject)
                return;

            if (animator == null)
                gameObject.SetActive(value);
            else
                animator.Show(value);

            // Called after both showing and hiding, with the new state.
            OnElementShown(value);
        }

        protected virtual void OnElementShown(bool value) { }
    }
}

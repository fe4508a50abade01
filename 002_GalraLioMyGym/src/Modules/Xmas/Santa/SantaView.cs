/*
 * Shows Santa with a tappable overhead icon. Visibility is decided once, on the first GameStarted
 * dispatch: the object is deactivated when the appearance condition fails, and the icon is only
 * created in main mode. Tapping the icon re-checks both conditions before requesting the Santa
 * window.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.WindowTypes;
using JetBrains.Annotations;
using GalraLio.MyGym.Modules.Xmas.Tree;
using UnityEngine;
using TreeView = GalraLio.MyGym.Modules.Xmas.Tree.TreeView;

namespace GalraLio.MyGym.Modules.Xmas.Santa
{
    public class SantaView : strange.extensions.mediation.impl.View
    {
        [UsedImplicitly]
        [SerializeField]
        [EditorAssigned]
        public Transform iconAnchor;

        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }

        [Inject]
        public SantaAppearanceCondition SantaAppearanceCondition { get; set; }

        [Inject]
        public GameStarted GameStarted { get; set; }

        [Inject]
        public Game Game { get; set; }
        
        [UsedImplicitly]
        [SerializeField]
        [EditorAssigned]
        protected OverheadUIIcon iconPrefab;

        public OverheadIconInstanceHolder iconHolder { get; private set; }

        protected override void Start()
        {
            base.Start();
            // AddOnce means Santa is not re-evaluated if the condition changes later in the
            // session.
            GameStarted.AddOnce(ShowOrHideSanta);
        }

        private void ShowOrHideSanta(bool isInitialSave)
        {
            gameObject.SetActive(SantaAppearanceCondition.IsTrue);
            if(!SantaAppearanceCondition.IsTrue)
                return;

            // Outside main mode Santa stays active but gets no icon, so there is nothing to tap.
            if (!Game.IsInMainMode)
                return;

            // The icon's world position is fixed to where the anchor is at this moment, and later
            // anchor moves are not followed.
            var iconHolder = new OverheadIconInstanceHolder<OverheadUIIcon>(iconPrefab, null, false)
            {
                icon =
                {
                    worldPositionProvider = new FixedWorldPositionProvider(iconAnchor.position, true)
                }
            };

            iconHolder.instance.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnTap);
            iconHolder.instance.gameObject.SetActive(true);
            this.iconHolder = iconHolder;
        }

        public void OnTap()
        {
            // State may have changed since the icon was made, so both checks are repeated before
            // the window opens.
            if (SantaAppearanceCondition.IsTrue && Game.IsInMainMode)
            {
                WindowRequestSignal.Dispatch(new GalraLio.MyGym.View.UI.WindowTypes.Santa());
            }
        }
    }
}

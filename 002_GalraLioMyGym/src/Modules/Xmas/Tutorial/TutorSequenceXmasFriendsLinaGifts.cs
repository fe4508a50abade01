/*
 * Continues the friends-gifts tutorial inside a friend's gym: it focuses the camera on the
 * Christmas tree, makes the player tap its icon, then records that the demo part is done. The
 * shared XMasTutorialSharedState stage drives both whether the sequence is needed and which path
 * Start builds. A run that completes the steps sets the stage to DemoModePartComplete. A later run
 * that sees that stage builds a single empty step instead of the full sequence.
 */
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Analytics;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.Utils;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using static UnityEngine.Object;
using UnityEngine.Events;
using UnityEngine.UI;
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.View.UI.Windows;
#pragma warning disable CS0618 // Тип или член устарел

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public sealed class TutorSequenceXmasFriendsLinaGifts : TutorSequenceBase
    {
        [Inject]
        public XmasTimeline Timeline { get; set; }

        [Inject]
        public XmasConfig Config { get; set; }

        [Inject]
        public GymOwner GymOwner { get; set; }

        [Inject]
        public XMasTutorialSharedState XMasTutorialSharedState { get; set; }

        public override string ID { get { return "TutorSequenceXmasFriendsLinaGifts_2018"; } }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads (demo mode and InitialPartComplete)
        /// or DemoModePartComplete; the second case is true regardless of game mode.
        /// </summary>
        public override bool IsNeeded
        { get
            {
                return Game.IsInDemoMode && XMasTutorialSharedState.FriendsGiftsTutorialStage == FriendsGiftsTutorialStage.InitialPartComplete
                    || XMasTutorialSharedState.FriendsGiftsTutorialStage == FriendsGiftsTutorialStage.DemoModePartComplete;
            }
        }

        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent presentStageFinished = new UnityEvent();
        private readonly UnityEvent treeClicked = new UnityEvent();

        private TreeView christmasTreeView;
        private UnityEngine.UI.Button overheadUIButton;

        public override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }

            christmasTreeView = FindObjectOfType<TreeView>();

            return christmasTreeView != null;
        }

        public override void Start()
        {
            if (XMasTutorialSharedState.FriendsGiftsTutorialStage == FriendsGiftsTutorialStage.DemoModePartComplete)
            {
                // A single empty step lets the base sequence start and complete without replaying
                // the tree interaction.
                AddStep();
                base.Start();
                return;
            }

            AddStep().DebugName("Find xmas tree")
                .Do(() => {
                    christmasTreeView = FindObjectOfType<TreeView>();
                    // Unlike the other Xmas sequences, this reads the button from
                    // iconHolder.instance rather than iconHolder.icon.
                    overheadUIButton = christmasTreeView.iconHolder.instance.gameObject.GetComponent<UnityEngine.UI.Button>();
                })
                .LockCameraForStep()
                .ShowBlockRect(false);

            AddStep().DebugName("Camera Movement")
                .ShowBlockRect(false)
                .AnimateCamera(christmasTreeView.transform.position, 90, 0.35f, false, result => {
                    cameraMovementComplete.Invoke();
                })
                .LockCameraForStep();

            AddStep().DebugName("Tap on Tree")
                .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new Vector3(0, -10), new Vector3(0, 0, 180))
                .ShowRect(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new Vector2(200,75), offset: new Vector2(0, 100), useCircle: true)
                .Do(() =>
                {
                    // Clears the icon's existing click handlers so that only OnClickTreeIcon
                    // reacts during the step.
                    overheadUIButton.onClick.RemoveAllListeners();
                    overheadUIButton.onClick.AddListener(OnClickTreeIcon);
                })
                .Until(treeClicked)
                .LockCameraForStep();

            AddStep().DebugName("Show present")
                .ShowBlockRect(false)
                .Do(() =>
                {
                    // Set before the one-second delay, so the stage is advanced even if
                    // presentStageFinished is never reached.
                    XMasTutorialSharedState.FriendsGiftsTutorialStage = FriendsGiftsTutorialStage.DemoModePartComplete;
                    Presenter.LockCamera(true);
                    // The camera stays locked for 1 second; then it is unlocked and
                    // presentStageFinished ends the step.
                    Coroutiner.DelayedInvoke(() =>
                    {
                        Presenter.LockCamera(false);
                        presentStageFinished.Invoke();
                    }, 1f);
                })
                .Until(presentStageFinished)
                .LockCameraForStep();

            base.Start();
        }

        /// <summary>
        /// Ends the tap step, detaches itself and clears the button reference, then defers
        /// TapOnTree through a zero-delay Coroutiner.DelayedInvoke.
        /// </summary>
        private void OnClickTreeIcon()
        {
            treeClicked.Invoke();
            overheadUIButton.onClick.RemoveListener(OnClickTreeIcon);
            overheadUIButton = null;
            Coroutiner.DelayedInvoke(() => {
                christmasTreeView.TapOnTree();
            }, 0);
        }
    }
#pragma warning restore CS0618 // Тип или член устарел
}

/*
 * Teaches opening received gifts: it animates the camera to the Christmas tree, shows a message,
 * then waits for the player to tap the tree's overhead icon, which triggers TapOnTree. IsNeeded
 * gates this on the unpack window of the timeline, on both earlier PlayMaker Xmas tutorials being
 * finished, and on gifts being available. The greeting step captures the icon's Button for the tap
 * step, so the steps must stay in this order.
 */
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Analytics;
using GalraLio.MyGym.Logic.PlayerProfile;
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

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
#pragma warning disable CS0618 // Тип или член устарел
    public class TutorSequenceXmasOpenGifts : TutorSequenceBase
    {
        [Inject]
        public XmasTimeline Timeline { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public XMasTutorialSharedState XMasTutorialSharedState { get; set; }

        [Inject]
        public TreeHandlerProvider TreeHandlerProvider { get; set; }

        [Inject]
        public XmasConfig Config { get; set; }

        [Inject]
        public IXmasLogic XmasLogic { get; set; }

        public override string ID { get { return "TutorSequenceXmasOpenGifts_2018"; } }
        /// <summary>
        /// All conditions must hold; an empty GetAvailableGifts list or a false
        /// PlayerHasSomeGiftsToUnpack keeps the sequence from starting.
        /// </summary>
        public override bool IsNeeded { get { return Timeline.ItsTimeToUnpackGifts
                    && Logic.IsTutorialFinished<PlayMakerTutorial.PlayMakerTutorSequenceXmasTree>()
                    && Logic.IsTutorialFinished<PlayMakerTutorial.PlayMakerTutorSequenceXmasFriendsGifts>()
                    && XmasLogic.GetAvailableGifts().Count > 0 && XmasLogic.PlayerHasSomeGiftsToUnpack;
            }
        }
        public override bool NeedBlockGameSave { get { return true; } }
        public override bool IsRepeatable { get { return false; } }
        public override bool NeedBlockHUD { get { return true; } }
        public override bool TryToSaveAfterCompletion { get { return true; } }

        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent presentStageFinished = new UnityEvent();
        private readonly UnityEvent onGoToFriendClicked = new UnityEvent();
        private readonly UnityEvent treeClicked = new UnityEvent();

        private TreeView christmasTreeView;
        private UnityEngine.UI.Button overheadUIButton;

        /// <summary>
        /// Fails without a TreeView because Start reads christmasTreeView.transform immediately
        /// while building the first step.
        /// </summary>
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
            AddStep().DebugName("Camera Movement")
                .ShowBlockRect(false)
                .AnimateCamera(christmasTreeView.transform.position, 90, 0.7f, false, result => {
                    cameraMovementComplete.Invoke();
                })
                .Until(cameraMovementComplete)
                .LockCameraForStep();

            AddStep().DebugName("Greeting 1")
                .ShowTutorialMessage(Loc.Get("SantaPopupOpenGift"), true, XMasTutorialSharedState.SantaTutorialMessagePortrait)
                .DoAtFinish(() =>
                {
                    // Captured only when the greeting finishes; the tap step dereferences it in
                    // both its ShowRect and Do.
                    overheadUIButton = christmasTreeView.iconHolder.icon.gameObject.GetComponent<UnityEngine.UI.Button>();
                })
                .Wait(5f)
                .LockCameraForStep()
                .ShowBlockRect(false);

            AddStep().DebugName("Tap on Tree")
                .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new Vector3(0,-10), new Vector3(0, 0, 180))
                .ShowRect(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new Vector2(200, 75), offset: new Vector2(0, 100), useCircle: true)
                .Do(() =>
                {
                    // Existing icon listeners are removed, so during this step the click only runs
                    // OnClickTreeIcon.
                    overheadUIButton.onClick.RemoveAllListeners();
                    overheadUIButton.onClick.AddListener(OnClickTreeIcon);
                })
                .LockCameraForStep()
                .Until(treeClicked);


            base.Start();
        }

        /// <summary>
        /// Fires treeClicked, detaches itself, nulls the button, then calls TapOnTree immediately
        /// rather than through a delayed invoke.
        /// </summary>
        private void OnClickTreeIcon()
        {
            treeClicked.Invoke();
            overheadUIButton.onClick.RemoveListener(OnClickTreeIcon);
            overheadUIButton = null;
            christmasTreeView.TapOnTree();
        }
    }
#pragma warning restore CS0618 // Тип или член устарел
}

/*
 * Runs a scripted tutorial that pans the camera to the Christmas tree, shows a gift message and
 * then waits for the player to tap the tree's overhead icon. Init caches the scene's TreeView and
 * refuses to start without one; Start then queues three steps that share that view and the icon
 * button. The button is taken at the end of the greeting step, so the tap step, which rewires the
 * button's click listeners, depends on that order. IsNeeded is always false, so this property
 * never reports the sequence as due.
 */
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Analytics;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.Utils;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Friends;
using UnityEngine;
using static UnityEngine.Object;
using UnityEngine.Events;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
#pragma warning disable CS0618 // Тип или член устарел
    public class TutorSequenceXmasDailyRewards : TutorSequenceBase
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
        public IXmasLogic XmasLogic { get; set; }

        public override string ID { get { return "TutorSequenceXmasDailyRewards_2018"; } }
        public override bool IsNeeded { get { return false; } }
        public override bool NeedBlockGameSave { get { return true; } }
        public override bool IsRepeatable { get { return false; } }
        public override bool NeedBlockHUD { get { return true; } }
        public override bool TryToSaveAfterCompletion { get { return true; } }

        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent presentStageFinished = new UnityEvent();
        private readonly UnityEvent treeClicked = new UnityEvent();

        private TreeView christmasTreeView;
        private UnityEngine.UI.Button overheadUIButton;

        /// <summary>
        /// Returns false when the base setup fails or the scene holds no TreeView, because every
        /// step below dereferences christmasTreeView.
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
            // Horizontal plane through the world origin (normal up, y = 0), used to project the
            // tree onto the floor along the camera's view direction.
            var floorPlane = new Plane(Vector3.up, Vector3.zero);
            // Captured by the lambdas below; the MoveCamera provider reads it when invoked rather
            // than when the step is built, so it sees the value computed in Do instead of
            // Vector3.zero.
            Vector3 projectedAnchorPos = Vector3.zero;

            AddStep().DebugName("Camera Movement")
                .ShowBlockRect(false)
                .Do(() =>
                {
                    // Casts from 0.2 units above the tree along the camera's forward axis. For
                    // example, a tree at (3,0,5) and a forward of (0,-0.5,0.866) reach y = 0 at
                    // distance 0.4, giving (3, 0, 5.346).
                    var ray = new Ray(christmasTreeView.transform.position + new Vector3(0 , 0.2f, 0), Camera.main.transform.forward);

                    float outDist = 0;

                    // Plane.Raycast fails when the ray is parallel to the floor or points away
                    // from it, such as a camera looking level or upward; the icon anchor is then
                    // used instead.
                    if (floorPlane.Raycast(ray, out outDist))
                    {
                        projectedAnchorPos = ray.GetPoint(outDist);
                    }
                    else
                    {
                        projectedAnchorPos = christmasTreeView.iconAnchor.position;
                    }
                    Debug.Log($"@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ {projectedAnchorPos}");
                })
                .MoveCamera(() => new FixedWorldPositionProvider(projectedAnchorPos), true , result => {
                    cameraMovementComplete.Invoke();
                })
                .Until(cameraMovementComplete);

            AddStep().DebugName("Greeting 1")
                .ShowTutorialMessage(Loc.Get("LinaPopupGift"))
                .DoAtFinish(() =>
                {
                    // Fetched only once the greeting finishes; the next step's ShowRect and Do
                    // both dereference this field.
                    overheadUIButton = christmasTreeView.iconHolder.icon.gameObject.GetComponent<UnityEngine.UI.Button>();
                });

            AddStep().DebugName("Tap on Tree")
                .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new Vector3(0,-10), new Vector3(0, 0, 180))
                .ShowRect(() => (RectTransform)overheadUIButton.transform, useCircle: false)
                .Do(() =>
                {
                    // Removing all listeners drops the icon's normal click handling, so during
                    // this step a click does only what OnClickTreeIcon does.
                    overheadUIButton.onClick.RemoveAllListeners();
                    overheadUIButton.onClick.AddListener(OnClickTreeIcon);
                })
                .Until(treeClicked);

            base.Start();
        }

        /// <summary>
        /// Fires treeClicked to end the tap step, unhooks itself and clears the button reference,
        /// then calls TapOnTree through Coroutiner.DelayedInvoke with zero delay rather than
        /// inline.
        /// </summary>
        private void OnClickTreeIcon()
        {
            treeClicked.Invoke();
            overheadUIButton.onClick.RemoveListener(OnClickTreeIcon);
            overheadUIButton = null;
            Coroutiner.DelayedInvoke(() =>
            {
                christmasTreeView.TapOnTree();
            }, 0);
        }
    }
#pragma warning restore CS0618 // Тип или член устарел
}

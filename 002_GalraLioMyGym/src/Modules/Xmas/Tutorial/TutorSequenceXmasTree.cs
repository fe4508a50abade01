/*
 * Runs the Christmas tree tutorial for players at or above the config's minimum level, once the
 * timeline says it is time and a TreeView exists. Start queues four steps: animate the camera to
 * the tree, then show a ChristmasTutorial window and wait for it to close. Next the player taps
 * the tree's overhead icon, and finally the camera stays locked for one second while the present
 * is shown. Each step ends when a callback, the window-close handler or the click handler raises
 * its UnityEvent.
 */
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Modules.Xmas.Santa;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.View.UI;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using static UnityEngine.Object;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public class TutorSequenceXmasTree : TutorSequenceBase
    {
        [Inject] public XmasTimeline Timeline { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public XMasTutorialSharedState XMasTutorialSharedState { get; set; }
        [Inject] public TreeHandlerProvider TreeHandlerProvider { get; set; }
        [Inject] public SantaAppearanceCondition SantaAppearanceCondition { get; set; }
        [Inject] public XmasConfig Config { get; set; }
        [Inject] public WindowWithOptionsRequest WindowRequestSignal { get; set; }


        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent presentStageFinished = new UnityEvent();
        private readonly UnityEvent treeClicked = new UnityEvent();
        private readonly UnityEvent tutorialClicked = new UnityEvent();
        private TreeView christmasTreeView;
        private Button overheadUIButton;

        public override string ID
        {
            get { return "TutorSequenceXmasTree_2018"; }
        }

        public override bool IsNeeded
        {
            get
            {
                // All three conditions must hold; for example, a player one level below
                // MinLevelToParticipate never gets the tutorial, whatever the timeline says.
                return PlayerProfile.level >= Config.MinLevelToParticipate && Timeline.ItsTimeToPresentChristmassTreeTutorial
                    && FindObjectOfType<TreeView>() != null;
            }
        }

        public override bool NeedBlockGameSave
        {
            get { return true; }
        }

        public override bool NeedBlockHUD
        {
            get { return true; }
        }

        private WindowManager WindowManager
        {
            get { return GUIRoot.instance.windows; }
        }

        public override bool Init()
        {
            if (!base.Init())
                return false;

            christmasTreeView = FindObjectOfType<TreeView>();
            // Without a TreeView, Init fails, since every step uses christmasTreeView.
            return christmasTreeView != null;
        }

        public override void Start()
        {
            AddStep().DebugName("Camera Movement").ShowBlockRect(false)
                .AnimateCamera(christmasTreeView.transform.position, 90, .7f, false,
                    result => cameraMovementComplete.Invoke()).Until(cameraMovementComplete).LockCameraForStep();

            AddStep().DebugName("Greeting 2")
                .Do(() =>
                {
                    // The close handler is subscribed just before the window is requested. It
                    // removes itself when a ChristmasTutorial window closes and raises
                    // tutorialClicked.
                    WindowManager.OnWindowCloseEvent += OnCloseTutorialWindow;
                    WindowRequestSignal.Dispatch(new WindowTypes.ChristmasTutorial(),
                        new ChristmasTutorialWindowOptions
                        {
                            Message = Loc.Get("SantaPopupGreetings2"),
                            ButtonText = Loc.Get("SantaPopup_Response1"),
                        });
                })
                .DoAtFinish(() => { overheadUIButton = christmasTreeView.iconHolder.instance.gameObject.GetComponent<Button>(); })
                .LockCameraForStep().Until(tutorialClicked);

            AddStep().DebugName("Tap on Tree")
                .ShowTutorialMessage(Loc.Get("SantaPopupGreetings3"), false, XMasTutorialSharedState.SantaTutorialMessagePortrait)
                .ShowOverheadArrowAt(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new Vector3(0, -10),
                    new Vector3(0, 0, 180))
                .ShowRect(() => christmasTreeView.iconHolder.icon.worldPositionProvider, new Vector2(200, 75), new Vector2(0, 100), true)
                .Do(() =>
                {
                    // Runtime listeners are replaced so that a click only advances the tutorial;
                    // OnClickTreeIcon then calls christmasTreeView.TapOnTree itself.
                    overheadUIButton.onClick.RemoveAllListeners();
                    overheadUIButton.onClick.AddListener(OnClickTreeIcon);
                })
                .Until(treeClicked).LockCameraForStep();

            AddStep().DebugName("Show present").ShowBlockRect(false).Do(() =>
            {
                // The camera stays locked for one second; then it is unlocked and
                // presentStageFinished ends the step.
                Presenter.LockCamera(true);
                Coroutiner.DelayedInvoke(() =>
                {
                    Presenter.LockCamera(false);
                    presentStageFinished.Invoke();
                }, 1f);
            }).Until(presentStageFinished);

            base.Start();
        }

            private void OnCloseTutorialWindow(WindowType type)
            {
                // When any other window closes, the handler stays subscribed.
                if (!(type is WindowTypes.ChristmasTutorial))
                    return;

                WindowManager.OnWindowCloseEvent -= OnCloseTutorialWindow;
                tutorialClicked?.Invoke();
            }

            private void OnClickTreeIcon()
            {
                // The tap step ends first, then the button is unhooked and dropped; the tree's own
                // tap runs through a zero-delay DelayedInvoke rather than inline.
                treeClicked.Invoke();
                overheadUIButton.onClick.RemoveListener(OnClickTreeIcon);
                overheadUIButton = null;

                Coroutiner.DelayedInvoke(() => christmasTreeView.TapOnTree(), 0);
            }
    }
}

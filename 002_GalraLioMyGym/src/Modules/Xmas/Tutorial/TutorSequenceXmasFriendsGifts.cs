/*
 * Guides the player from a Christmas tutorial window to the friends list and then into a friend's
 * gym. Each step's wait is ended by a UnityEvent that a one-shot handler invokes.
 * OnCloseTutorialWindow and OnWindowOpen subscribe to WindowManager events, filter for one window
 * type, unsubscribe and fire. OnGymSwitch ends the last step when SwitchToAnotherGym dispatches.
 * The steps must run in order because each one relies on UI that the step before it opened. On
 * completion the sequence writes FriendsGiftsTutorialStage.InitialPartComplete into
 * XMasTutorialSharedState, which the follow-up sequence reads to decide whether it is needed.
 */
using System.Linq;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Analytics;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.View.UI;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Friends;
using UnityEngine;
using static UnityEngine.Object;
using UnityEngine.Events;
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Modules.Xmas.Tutorial.PlayMakerTutorial;
#pragma warning disable CS0618 // Тип или член устарел

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public class TutorSequenceXmasFriendsGifts : TutorSequenceBase
    {
        [Inject]
        public XmasTimeline Timeline { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public XMasTutorialSharedState XMasTutorialSharedState { get; set; }

        [Inject]
        public TreeHandlerProvider TreeHandlerProvider { get; set; }

        [Inject]
        public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }

        [Inject]
        public SwitchToAnotherGym SwitchToAnotherGym { get; set; }

        [Inject]
        public XmasConfig Config { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowRequestSignal { get; set; }


        public override string ID { get { return "TutorSequenceXmasFriendsGifts_2018"; } }

        /// <summary>
        /// All four must hold: the timeline's tree-tutorial window is open, the game is in main
        /// mode, the player's level is at least Config.MinLevelToParticipate, and the PlayMaker
        /// tree tutorial has already finished.
        /// </summary>
        public override bool IsNeeded
        { get { return Timeline.ItsTimeToPresentChristmassTreeTutorial && Game.IsInMainMode && PlayerProfile.level >= Config.MinLevelToParticipate && Logic.IsTutorialFinished<PlayMakerTutorSequenceXmasTree>(); } }

        public override bool NeedBlockGameSave { get { return true; } }
        public override bool IsRepeatable { get { return false; } }
        public override bool NeedBlockHUD { get { return true; } }
        /// <summary>
        /// Unlike the other Xmas sequences, this one does not request a save on completion.
        /// </summary>
        public override bool TryToSaveAfterCompletion { get { return false; } }

        private readonly UnityEvent onGoToFriendClicked = new UnityEvent();
        private readonly UnityEvent openFriendView = new UnityEvent();
        private readonly UnityEvent tutorialClicked = new UnityEvent();

        private TreeView christmasTreeView;

        /// <summary>
        /// Resolved on every access from the GUIRoot singleton rather than cached.
        /// </summary>
        private WindowManager WindowManager
        {
            get { return GUIRoot.instance.windows; }
        }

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
            AddStep().DebugName("Greeting 1")
                .LockCameraForStep()
                .Do(() =>
                {
                    // The close handler is attached right after the window request.
                    // OnCloseTutorialWindow ignores other window types, so closing an unrelated
                    // window does not end this step.
                    WindowRequestSignal.Dispatch(new WindowTypes.ChristmasTutorial(), new ChristmasTutorialWindowOptions
                    {
                        Message = Loc.Get("SantaPopupSendGift1"),
                        ButtonText = Loc.Get("SantaPopup_Response2")
                    });

                    WindowManager.OnWindowCloseEvent += OnCloseTutorialWindow;
                })
                .Until(tutorialClicked);

            AddStep().DebugName("Open friends window")
                      .ShowTutorialMessage(Loc.Get("SantaPopupSendGift2"), false, XMasTutorialSharedState.SantaTutorialMessagePortrait)
                      .ShowOverheadArrowAt(() => Presenter.gui.hud.Get<FriendsHudButton>().transform, new Vector3(175, 77, 0), new Vector3(0, 0, 270))
                      .ShowRect(() => (RectTransform)Presenter.gui.hud.Get<FriendsHudButton>().transform)
                      .LockCameraForStep()
                      .Until(openFriendView)
                      .Do(() => {
                          // OnWindowOpen removes itself on the first FriendsList open, so it fires
                          // openFriendView once.
                          WindowManager.OnWindowOpenedEvent += OnWindowOpen;
                          // Sets the scroll lock through the options the HUD button carries; the
                          // last step's DoAtFinish sets it back to LockScroll = false and
                          // deactivates the button.
                          Presenter.gui.hud.Get<FriendsHudButton>().Options = new FriendWindowOptions { LockScroll = true };
                          Presenter.SetFriendsButtonActive(active: true);
                      });

            AddStep().DebugName("Waiting for Friends Window to load")
                .Do(() => { })
                .ShowBlockRect()
                .LockCameraForStep()
                .Until(() => GetLinaRect() != null);

            AddStep().DebugName("Go to Lina")
                .ShowRect(() => GetLinaRect())
                .Subscribe(
                    subscribe: () => { SwitchToAnotherGym.AddListener(OnGymSwitch); },
                    unsubscribe: () => { SwitchToAnotherGym.RemoveListener(OnGymSwitch); }
                )
                .LockCameraForStep()
                .Until(onGoToFriendClicked)
                .DoAtFinish(() => {
                    // This stage value is what TutorSequenceXmasFriendsLinaGifts.IsNeeded checks
                    // in demo mode.
                    XMasTutorialSharedState.FriendsGiftsTutorialStage = FriendsGiftsTutorialStage.InitialPartComplete;
                    Presenter.gui.hud.Get<FriendsHudButton>().Options = new FriendWindowOptions { LockScroll = false };
                    Presenter.SetFriendsButtonActive(active: false);
                });

            base.Start();
        }

        /// <summary>
        /// The switched-to player is ignored; any gym switch during the step counts as the click.
        /// </summary>
        private void OnGymSwitch(Player player)
        {
            onGoToFriendClicked.Invoke();
        }

        /// <summary>
        /// Picks the FriendView with the smallest world x, i.e. the leftmost entry. With no views
        /// the array is empty, FirstOrDefault yields null, and the null-conditional returns null,
        /// which keeps the waiting step polling.
        /// </summary>
        private RectTransform GetLinaRect()
        {
            var friendViews = FindObjectsOfType<FriendView>();
            if (friendViews == null)
            {
                return null;
            }
            return friendViews.OrderBy(view => view.transform.position.x).FirstOrDefault()?.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Filters on the window type because OnWindowOpenedEvent fires for every window opened
        /// while subscribed.
        /// </summary>
        private void OnWindowOpen(WindowType type, UIBaseView wnd)
        {
            if (!(type is WindowTypes.FriendsList))
            {
                return;
            }
            WindowManager.OnWindowOpenedEvent -= OnWindowOpen;

            openFriendView?.Invoke();
        }

        private void OnCloseTutorialWindow(WindowType type)
        {
            if (!(type is WindowTypes.ChristmasTutorial))
            {
                return;
            }
            WindowManager.OnWindowCloseEvent -= OnCloseTutorialWindow;
            tutorialClicked?.Invoke();
        }
    }
#pragma warning restore CS0618 // Тип или член устарел
}

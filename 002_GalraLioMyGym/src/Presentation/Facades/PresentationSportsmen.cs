/*
 * Presents the sportsmen list and counts by connecting the sportsmen logic to its window, the HUD
 * counter and the camera. Start wires the window buttons and callbacks and subscribes to room and
 * character events, which OnDestroy removes again. When a sportsman dies or leaves a room, the HUD
 * is refreshed, and so is the list if the window is visible. Clicking a list row steps through the
 * sportsmen of that type and centers the camera on the chosen one. Expanding capacity first moves
 * to the bench room, then opens a purchase window once that transition reports success.
 */
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD.Elements;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Presentation.Facades {
    [UnityEngine.DisallowMultipleComponent]
    [UnityEngine.AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sportsmen")]
    public class PresentationSportsmen : BasePresenter<PresentationSportsmen, LogicSportsmen> {
        /// <summary>
        /// Together with selectionCounter, this lets repeated clicks on one row step through
        /// sportsmen of the same type; clicking a different type restarts the counter at 0.
        /// </summary>
        private SportsmanType lastSelectedType;
        private int selectionCounter;

        /// <summary>
        /// Cached in Awake from the main camera and used to frame the selected sportsman.
        /// </summary>
        private CameraController camControl;

        public override void Subscribe(LogicSportsmen logic) {
            base.Subscribe(logic);

            gui.hud.Get<SportClubHudButton>().Clicked += OnButtonSportClubClick;
        }

        protected override void Awake() {
            base.Awake();

            // Requires a main camera that carries a CameraController.
            camControl = UnityEngine.Camera.main.GetComponent<CameraController>();
        }

        protected override void Start() {
            base.Start();

            UIGenericView view = gui.sportsmen.genericView;
            view.SetButtonCallback("btnIncCapacity", ShowExpandMembersLimit);
            view.SetButtonCallback("btnSell", gui.sportsmenAgency.Show);

            // The window calls UpdateView each time it is shown, so the list is rebuilt on every
            // show.
            gui.sportsmen.OnUpdateContentOnShow_Callback = UpdateView;
            gui.sportsmen.OnHide_Callback = OnHide;
            gui.sportsmen.OnItemSelected_Callback = OnItemSelected;

            clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivated;
            clubInteractionProvider.onRoomActivatedEvent += OnRoomActivated;

            // These are static events, so OnDestroy must remove the handlers or the events would
            // keep calling a destroyed presenter.
            CharacterDeathEvent.Event += OnCharacterDeathEvent;
            CharacterLeavingRoomEvent.Event += OnCharacterLeavingRoomEvent;
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivated;
            clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivated;

            CharacterDeathEvent.Event -= OnCharacterDeathEvent;
            CharacterLeavingRoomEvent.Event -= OnCharacterLeavingRoomEvent;
        }

        /// <summary>
        /// Ids that are not sportsmen are ignored. A hidden list is not rebuilt here, because it is
        /// rebuilt anyway when it is next shown.
        /// </summary>
        private void OnCharacterDeathEvent(int id) {
            if (logic.IsSportsmensId(id)) {
                if (gui.sportsmen.isVisible) {
                    UpdateView();
                }
                UpdateHUD();
            }
        }

        private void OnCharacterLeavingRoomEvent(Logic.Persons.Person person, bool kicked) {
            if (logic.IsSportsmensId(person.id)) {
                if (gui.sportsmen.isVisible) {
                    UpdateView();
                }
                UpdateHUD();
            }
        }

        public void UpdateView() {
            var selection = logic.GetSportsmenTypes();

            // The capacity button is only ever switched off here, never back on.
            if (!logic.CanExpand()) {
                gui.sportsmen.genericView.SetActive("btnIncCapacity", false);
            }

            // The loop below indexes items by position, so this must provide at least
            // selection.Count items.
            gui.sportsmen.UpdateItemsCount(selection.Count);

            var items = gui.sportsmen.items;
            int i = 0;

            foreach (LogicSportsmen.SportsmenSelection item in selection) {
                var v = items[i];

                v.idx = i;
                // A group in training gets grey count text and a time icon. For example, a count
                // of 3 shows as "x3" either way, only the color differs.
                string countViewFormat = item.isTraining ? "<color=#333333FF>x{0}</color>" : "x{0}";
                v.text = string.Format(countViewFormat, item.count);
                v.sportType = item.sportsmanType;
                v.showTimeIcon = item.isTraining;

                ++i;
            }

            // The same countRatio value also feeds the HUD counter in UpdateHUD.
            gui.sportsmen.sportsmenCount = logic.countRatio;

            // update Sell button state
            gui.sportsmen.genericView.GetComponent<UnityEngine.UI.Button>("btnSell").interactable = Binder.GetInstance<LogicSportAgency>()?.CanUseMyFeature.CanUse ?? false;

        }

        private void OnHide() {
        }

        private void OnItemSelected(SportsmenViewItem item) {
            if (item == null) return;

            var selection = logic.GetSportsmenTypes();
            // The selection is fetched again, so an index from a stale row is rejected rather than
            // read out of range.
            if (item.idx < 0 || item.idx >= selection.Count) return;

            var type = selection[item.idx].sportsmanType;

            if (lastSelectedType != type) {
                selectionCounter = 0;
            }

            // The logic returns the advanced counter. For a group of count 3, a returned 3 wraps
            // back to 0 below, so the next click starts at the first sportsman again.
            selectionCounter = logic.SelectNextSportsman(type, selectionCounter, item.isTraining);

            if (selectionCounter >= selection[item.idx].count) {
                selectionCounter = 0;
            }

            var actor = characterInteractionProvider.GetCharacterActorBy(logic.selectedCharacter);
            if (actor != null) {
                // Offsets the camera target so the actor lands at the HUD's right-side focus
                // anchor rather than at the screen center.
                var RightSideCenter = camControl.GetWorldOffsetForNormalizedScreenPoint(gui.hud.focusPointRight025.anchorMin);
                camControl.CenterCameraOn(actor.position + RightSideCenter);
            }

            // Stored only after a successful selection, so the next click can tell whether the
            // type changed.
            lastSelectedType = type;
        }

        public void UpdateHUD() {
            gui.hud.sportsmenCount = logic.countRatio;
        }

        /// <summary>
        /// Both room handlers ignore the room name and only refresh the HUD count.
        /// </summary>
        public void OnRoomDeactivated(string roomName) {
            UpdateHUD();
        }

        public void OnRoomActivated(string roomName) {
            UpdateHUD();
        }

        /// <summary>
        /// Reached from the window's capacity button and from the confirm action in
        /// WarnSportRoomFull.
        /// </summary>
        public void ShowExpandMembersLimit() {
            if (!logic.CanExpand()) {
                GalraLio.Debug.LogError("PresentationSportsmen : upgrade not available");
                return;
            }

            // Moves to the bench room first. The callback receives whether that transition
            // succeeded.
            clubInteractionProvider.TransitionToRoomRequest(clubInteractionProvider.GetRoomOfType(RoomType.Bench).RoomName, ExpandMembersLimitShowView);
        }

        private void ExpandMembersLimitShowView(bool onSuccess) {
            if (!onSuccess) {
                return;
            }
            // The cost comes from logic.expandCost, and logic.BuyNextExpand runs as the purchase
            // action.
            var buyWithResources = PresentationBuyHelper.BuyWithResources(gui, playerProfileInteractionProvider, logic.expandCost, logic.BuyNextExpand);

            buyWithResources.header = Loc.Get("benchExpandHeader");
            var vi = buyWithResources.IsolateHeader("expandSportsmenLimit");

            vi.SetText("newSize", logic.nextCapacity.ToString());
            vi.SetText("sportsmansDescription", Loc.Get("benchExpandIncreaseCap"));
            buyWithResources.actionButtonPrefixText = Loc.Get("idUpgrade");
        }

        public void HideExpandWindow() {
            gui.buyWithResources.Hide();
        }

        /// <summary>
        /// Confirm leads into the expansion flow. Cancel hides the dialog and kicks the currently
        /// selected character, but only if a valid one is selected.
        /// </summary>
        public void WarnSportRoomFull() {
            gui.confirmWnd.OnCannotAddSportsmen("idKick");
            gui.confirmWnd.OnConfirm = ShowExpandMembersLimit;
            gui.confirmWnd.OnCancel = () => {
                gui.confirmWnd.Hide();

                if (characterInteractionProvider.selectedCharacterId != PersonData.InvalidId) {
                    characterInteractionProvider.KickVisitor(characterInteractionProvider.selectedCharacterId);
                }
            };
        }

        private void OnButtonSportClubClick() {
            // Clicks that arrive while the camera is already auto-moving are ignored, so no second
            // move starts.
            if (CameraController.instance.IsAutoMoving) {
                return;
            }

            IRoomView tRoom = clubInteractionProvider.GetRoomOfType(RoomType.Bench);
            UnityEngine.Vector3 camPos = tRoom.HomeFocusPosition;
            CameraController.instance.CenterCameraOn(
                camPos,
                    x => {
                        // The room transition starts only when the camera callback passes true.
                        if (x) {
                            tRoom.StartTransitionToRoom();
                        }
                    }
                );
        }
    }
}

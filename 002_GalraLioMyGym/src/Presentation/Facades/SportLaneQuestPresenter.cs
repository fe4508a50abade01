/*
 * Connects the sport lane quest logic to its UI window, to a tagged quest board in the scene and
 * to an overhead icon above that board. Subscribe hooks view events (selection, claim, show, skip)
 * and logic events to handlers. Start adds static character events and the exercise-finish
 * callback, finds the board, caches its plank tweens and waits for the game-start signal. Most
 * changes funnel into ScheduleUpdateQuestView, which merges the requests into one coroutine run on
 * the next frame; that run rebuilds quest states, the reward, the info panel, the planks and the
 * icon. selectedQuestIndex is shared by selection, claiming and refreshing, and it falls back to 0
 * when it no longer maps to a quest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.PrefabResources;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.Quests;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    /// <summary>
    /// Presenter(controller) for <see cref="Logic.Quests.SportQuest.SportLaneQuest.Facade.SportLaneQuestLogic"/>
    /// </summary>
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sport Lane Quest")]
    [DisallowMultipleComponent]
    public class SportLaneQuestPresenter : BasePresenter<SportLaneQuestPresenter, Logic.Quests.SportQuest.SportLaneQuest.Facade.SportLaneQuestLogic>
    {
        // Constants

        private static readonly string sportLaneQuestBoardTag = "SportLaneQuestBoard";
        /// <summary>
        /// Name of the board child whose world position anchors the overhead icon.
        /// </summary>
        private static readonly string iconAttachmentObjectName = "icon_attachment";

        [Inject] public Logic.Tutorial.LogicTutorial LogicTutorial { get; set; }

        [Inject] public LogicSportsmen LogicSportsmen { get; set; }

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        /// <summary>
        /// Signal listened to once in Start; its handler draws the icon and planks for the first
        /// time.
        /// </summary>
        [Inject] public GameStarted GameStarted { get; set; }

        // Data 

        private int selectedQuestIndex;

        /// <summary>
        /// Can be null; UpdateBoardPlanks checks for this before reading quests.
        /// </summary>
        private Logic.Quests.SportQuest.SportLaneQuest.LaneQuestLogic LaneQuest => logic.CurrentLaneQuest;
        private View.UI.Quests.SportLaneQuestView View => gui.sportLaneQuest;
        /// <summary>
        /// Reading this property can change state: if GetQuest returns null for the stored index,
        /// the index is reset to 0 and quest 0 is returned. For example, index 3 after the list
        /// shrinks to two quests becomes 0. If quest 0 is also missing, the result is null.
        /// </summary>
        private Logic.Quests.SportQuest.SportLaneQuest.SingleSportLaneQuest selectedQuest
        {
            get
            {
                var quest = logic.CurrentLaneQuest.GetQuest(selectedQuestIndex);
                if (quest == null)
                {
                    selectedQuestIndex = 0;
                    quest = logic.CurrentLaneQuest.GetQuest(selectedQuestIndex);
                }
                return quest;
            }
        }

        // Overhead UI 

        public SingleActionIcon.Holder overheadIcon = null;

        /// <summary>
        /// One tween per board slot, in board order. A slot whose object lacks a LeanTweenTransform
        /// stays null. The whole array stays null when there is no board or the board lists
        /// nothing.
        /// </summary>
        private View.Actions.LeanTweenTransform[] questPlanksOnBoard = null;

        #region Base

        public override void Subscribe(Logic.Quests.SportQuest.SportLaneQuest.Facade.SportLaneQuestLogic laneQuestLogic)
        {
            base.Subscribe(laneQuestLogic);

            View.onQuestSelected += OnQuestSelected;
            // Assigned with = rather than +=, so this presenter replaces any claim handler already
            // set on the view.
            View.onClaimButtonPressed = Claim;
            View.OnShow_Callback += ScheduleUpdateQuestView;
            View.onShowByCityClick += OnShowByCityClick;
            View.onSkipCooldown.AddListener(TrySkipCooldown);

            logic.onQuestsUpdated += ScheduleUpdateQuestView;
            logic.onRoomSizeUpdated += OnRoomSizeUpdated;
        }

        public override void Unsubscribe(Logic.Quests.SportQuest.SportLaneQuest.Facade.SportLaneQuestLogic laneQuestLogic)
        {
            base.Unsubscribe(laneQuestLogic);

            // Unity's bool check on the view skips detaching from a view that has already been
            // destroyed.
            if (View)
            {
                View.onQuestSelected -= OnQuestSelected;
                View.OnShow_Callback -= ScheduleUpdateQuestView;
                View.onShowByCityClick -= OnShowByCityClick;
                View.onSkipCooldown.RemoveListener(TrySkipCooldown);
            }

            logic.onQuestsUpdated -= ScheduleUpdateQuestView;
            logic.onRoomSizeUpdated -= OnRoomSizeUpdated;

            // Cleared after detaching, so the presenter no longer holds the logic it was bound to.
            logic = null;
        }

        /// <summary>
        /// Only newly created sportsmen count here; ones restored from a save are skipped. The
        /// refresh runs only while the window is shown.
        /// </summary>
        private void OnCharacterBirthEvent(Person person, bool restored, GalraLio.MyGym.Rooms.Destination destination)
        {
            if (View.isVisible && person is PersonSportsman && !restored)
            {
                ScheduleUpdateQuestView();
            }
        }
        /// <summary>
        /// Any type change triggers a refresh while the window is visible, because quest shortages
        /// depend on which sportsmen exist.
        /// </summary>
        private void OnSportsmanTypeChangedEvent(PersonSportsman personSportsman, Data.Person.SportsmanType sportsmanType)
        {
            if (View.isVisible)
            {
                ScheduleUpdateQuestView();
            }
        }
        private void OnCharacterLeavingRoomEvent(Person person, bool kicked)
        {
            if (View.isVisible && person is PersonSportsman)
            {
                ScheduleUpdateQuestView();
            }
        }

        private void OnCharacterEnteredRoomEvent(Person person)
        {
            if (View.isVisible && person is PersonSportsman)
            {
                ScheduleUpdateQuestView();
            }
        }

        /// <summary>
        /// Needs logic to be set already, since it attaches to OnExerciseFinish and sets the
        /// cooldown condition on it.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // Setup events //
            StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, Data.Person.SportsmanType>.Event += OnSportsmanTypeChangedEvent;
            StaticEvent<CharacterBirthEvent.Delegate, Person, bool, GalraLio.MyGym.Rooms.Destination>.Event += OnCharacterBirthEvent;
            StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event += OnCharacterEnteredRoomEvent;
            StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Event += OnCharacterLeavingRoomEvent;

            logic.OnExerciseFinish += OnLogicExerciseFinish;
            // The lambda reads the window's visibility each time logic evaluates it, not once at
            // Start.
            logic.SetAutoFinishCooldownCondition(() => gui.sportLaneQuest.isVisible);

            // Setup board planks //
            GameObject board = GameObject.FindGameObjectWithTag(sportLaneQuestBoardTag);
            // With no tagged board, no icon is created and questPlanksOnBoard stays null, so the
            // later plank and icon updates do nothing.
            if (board != null)
            {
                GameObjectsArray planksArray;
                if (overheadIcon != null)
                {
                    Transform iconAttachment = board.transform.Find(iconAttachmentObjectName);
                    if (iconAttachment != null)
                    {
                        // The icon is created only when the attachment child exists. Its position
                        // is fixed at the attachment's world position as it stands during Start.
                        overheadIcon.Instantiate(this, true);
                        overheadIcon.instance.onClick.AddListener(OnOverheadUIClick);

                        overheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider(iconAttachment.position, true);
                    }
                }
                else
                {
                    Debug.LogWarningFormat("{0}: Missing Overhead UI Icon prefab.", GetType().Name);
                }

                planksArray = board.GetComponent<GameObjectsArray>();
                if (planksArray != null && planksArray.array.Length > 0)
                {
                    // Sized to the board's entry count, so plank i matches quest i in
                    // UpdateBoardPlanks.
                    questPlanksOnBoard = new View.Actions.LeanTweenTransform[planksArray.array.Length];
                    for (int i = 0; i < questPlanksOnBoard.Length; i++)
                    {
                        var plank = planksArray.array[i].GetComponent<View.Actions.LeanTweenTransform>();
                        if (plank != null)
                        {
                            questPlanksOnBoard[i] = plank;
                        }
                    }
                }
            }

            // Callbacks //
            GameStarted.AddOnce(OnGameStarted);
        }

        /// <summary>
        /// The static events outlive this component, so their handlers are removed here. Otherwise
        /// they would still be called after destruction.
        /// </summary>
        protected override void OnDestroy()
        {
            StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, Data.Person.SportsmanType>.Event -= OnSportsmanTypeChangedEvent;
            StaticEvent<CharacterBirthEvent.Delegate, Person, bool, GalraLio.MyGym.Rooms.Destination>.Event -= OnCharacterBirthEvent;
            StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Event -= OnCharacterEnteredRoomEvent;
            StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Event -= OnCharacterLeavingRoomEvent;

            if (logic != null)
            {
                logic.OnExerciseFinish -= OnLogicExerciseFinish;
            }

            base.OnDestroy();
        }

        private void OnLogicExerciseFinish()
        {
            UpdateBoardPlanks();
            UpdateOverheadUI();
        }

        #endregion Base

        void OnGameStarted(bool isInitialSave)
        {
            UpdateOverheadUI();
            UpdateBoardPlanks();
        }

        /// <summary>
        /// Ignored in club edit mode, and while some other tutorial runs; the lane quest's own
        /// tutorial is allowed. A locked feature shows a localized message instead of the window.
        /// </summary>
        private void OnShowByCityClick()
        {
            if (logic.IsClubInEditMode)
            {
                return;
            }

            if (LogicTutorial.IsAnyTutorialRunning && !logic.IsLaneQuestTutorialRunning)
            {
                return;
            }

            if (logic.CanUseMyFeature)
            {
                View.Show();
            }
            else
            {
                gui.confirmWnd.OnCustom(Loc.Get("laneQuestLockedHeader"), Loc.Get("laneQuestLockedMessage"), null, false, null, -1, null);
            }
        }

        /// <summary>
        /// async void: the view's listener starts the skip, and nothing awaits this method. Nothing
        /// happens when the current state is not skippable.
        /// </summary>
        private async void TrySkipCooldown()
        {
            ISkippable skippableState = logic.CurrentStateSkippable;
            if (skippableState != null)
            {
                await skippableState.TrySkipAsync();
            }
        }

        protected override View.UI.Base.UIBaseView GetView()
        {
            return View;
        }

        /// <summary>
        /// Reads the quest straight from GetQuest rather than through selectedQuest, so an
        /// out-of-range index is logged here and never reset.
        /// </summary>
        private void Claim()
        {
            if (logic.CurrentLaneQuest != null)
            {
                SingleSportLaneQuest quest = logic.CurrentLaneQuest.GetQuest(selectedQuestIndex);

                if (quest != null)
                {
                    SportsmanCostUnit[] sportsmenShortageList = quest.GetSporsmenShortage(LogicSportsmen);

                    if (sportsmenShortageList != null && sportsmenShortageList.Length > 0)
                    {
                        // First callback: claim while passing the shortage list, then return to
                        // this view. Second callback: report the shortfall as a not-enough-money
                        // event with its cost.
                        EvaluateSportsmenPurchase(sportsmenShortageList, (_) => 
                        {
                            PerformClaim(sportsmenShortageList);
                            GoBackToMyView();
                        }, (cost) =>
                        {
                            PlayerProfile.SendNotEnoughMoneyEvent(cost.ToItemPrice(), true);
                        }, null);
                    }
                    else
                    {
                        // No shortage, so the claim goes ahead with nothing to pass.
                        PerformClaim(null);
                    }
                }
                else
                {
                    Debug.LogErrorFormat("logic.currentLaneQuest.GetQuest() returned NULL! selectedQuestIndex = {0}", selectedQuestIndex);
                }
            }
            else
            {
                Debug.LogError("logic.currentLaneQuest is NULL!");
            }
        }

        /// <summary>
        /// Storage overflow becomes a player warning. Any other exception is logged and swallowed,
        /// so the view callback never throws.
        /// </summary>
        private void PerformClaim(SportsmanCostUnit[] ignoredShortage)
        {
            try
            {
                logic.Claim(selectedQuestIndex, ignoredShortage);
            }
            catch (Logic.Quests.SportQuest.SportLaneQuest.Facade.NeedMoreStorageException)
            {
                playerProfileInteractionProvider.WarnStorageIsFull(true);
            }
            catch (Exception ex)
            {
                Debug.LogError("Something wrong with claiming of lane quest: " + ex);
            }
        }

        /// <summary>
        /// The index changes only when the view accepts the selection. Re-selecting the current
        /// quest does nothing.
        /// </summary>
        private void OnQuestSelected(int questindex)
        {
            if (selectedQuestIndex != questindex)
            {
                if (View.SetSelectedQuest(questindex))
                {
                    selectedQuestIndex = questindex;
                    ScheduleUpdateQuestView();
                }
            }

        }

        private void OnRoomSizeUpdated(Room room)
        {
            UpdateOverheadUI();
        }

        /// <summary>
        /// Shows the reward canvas at full opacity, then fades it to 0 over the given seconds.
        /// </summary>
        public void TakeRewardFX(float seconds)
        {
            var cg = View.sequenceRewardCanvas;
            cg.alpha = 1;
            LeanTween.alphaCanvas(cg, 0, seconds);
        }

        public void UpdateReward()
        {
            var reward = logic.SequenceReward;
            // The reward panel shows only while waiting for new quests and only when a reward
            // exists.
            View.sequenceRewardOn = (LaneQuest.State == LaneQuestState.WaitForNewQuests) && reward != null;

            if (reward != null)
            {
                View.sequenceReward = reward;
                // Runs on every call that finds a reward, so each refresh asks logic again to
                // remove it after 3 seconds.
                logic.DestroyRewardInSeconds(3f);
            }
        }

        /// <summary>
        /// Merges requests: while a run is pending, more calls do nothing. Five events in one frame
        /// give a single refresh.
        /// </summary>
        void ScheduleUpdateQuestView()
        {
            if (updateQuestViewJob == null)
            {
                updateQuestViewJob = UpdateQuestViewJob();
                if (updateQuestViewJob != null)
                {
                    StartCoroutine(updateQuestViewJob);
                }
            }
        }

        IEnumerator updateQuestViewJob = null;

        IEnumerator UpdateQuestViewJob()
        {
            // Delays the refresh by one frame, so calls made in the same frame are handled
            // together.
            yield return null; // to ensure non-block on other things are doing

            try
            {
                // Runs first, so the state and quest list read below already reflect a finished
                // cooldown.
                logic.FinishCooldownStateIfCan();

                List<SingleSportLaneQuest> questList = LaneQuest.GetQuestList();
                // Claimed wins over everything. After that, a shortage of 0 or less means
                // Completed, and anything else means New. For example, an unclaimed quest with
                // shortage 0 is Completed; one with shortage 2 is New.
                LaneQuestNameItem.QuestState[] questsState = questList.Select((q) => 
                {
                    if (q.Claimed)
                    {
                        return LaneQuestNameItem.QuestState.Claimed;
                    }
                    else if (logic.GetSportsmenShortage(q) <= 0)
                    {
                        return LaneQuestNameItem.QuestState.Completed;
                    }
                    else
                    {
                        return LaneQuestNameItem.QuestState.New;
                    }
                }).ToArray();

                // The progress bar is hidden during the cooldown between quest sets.
                View.progressOn = (LaneQuest.State != LaneQuestState.WaitForNewQuests);
                View.progress = logic.Progress;

                // show reward //
                UpdateReward();

                // Local copy, so the getter's possible index reset happens once, before the data
                // is built.
                var selectedQuest = this.selectedQuest;
                if (selectedQuest != null)
                {
                    // The buy button is off during the tutorial quest.
                    SportLaneQuestInfoViewData qData = new SportLaneQuestInfoViewData(selectedQuest, LogicSportsmen, LaneQuest, logic.CurrentStateSkippable, logic.QuestManager.GetPersistentData().questStateTimer)
                    {
                        isBuyButtonInteractable = !logic.IsTutorialQuest
                    };

                    // Any state not listed here keeps the default bubble text and leaves the quest
                    // names as they were.
                    switch (LaneQuest.State)
                    {
                        case LaneQuestState.Tutorial:
                            {
                                View.SetQuestNames(questList.Select((q) => Loc.Get(q.questTypeId)).ToArray(), selectedQuestIndex);
                                qData.bubbleText = Loc.Get("laneQuestLetsdoit");
                            }
                            break;

                        case LaneQuestState.ProgressAccumulation:
                            {
                                View.SetQuestNames(questList.Select((q) => Loc.Get(q.questTypeId)).ToArray(), selectedQuestIndex);
                                qData.bubbleText = Loc.Get("laneQuestEventsDuration");
                            }
                            break;

                        case LaneQuestState.WaitForNewQuests:
                            {
                                View.HideQuestNames();
                                // The text depends on whether the last accumulation period failed.
                                qData.bubbleText = LaneQuest.IsLastProgressAccumulationFailed ? Loc.Get("laneQuestFailedInTime") : Loc.Get("laneQuestSuccesfulyParticipated");
                            }
                            break;
                    }

                    View.SetQuestComplete(questsState);
                    View.SetQuestInfo(qData);

                    // Planks and icon are refreshed only when a quest could be selected.
                    UpdateBoardPlanks();
                    UpdateOverheadUI();
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            // Cleared after the try/catch, so a run that threw does not block later refreshes.
            updateQuestViewJob = null;
        }

        #region Board
        /// <summary>
        /// Plank values: 0 is the default, 1 means enough sportsmen, 2 means still short. Example:
        /// in ProgressAccumulation, a quest short by 2 gets 2. A quest with q.Completed set is
        /// forced back to 0.
        /// </summary>
        public void UpdateBoardPlanks()
        {
            if (LaneQuest == null || questPlanksOnBoard == null)
            {
                return;
            }

            bool isQuestAvailable = logic.CanUseMyFeature;

            List<SingleSportLaneQuest> quests = LaneQuest.GetQuestList();

            for (int i = 0; i < questPlanksOnBoard.Length; i++)
            {
                View.Actions.LeanTweenTransform plank = questPlanksOnBoard[i];
                if (plank != null)
                {
                    if (isQuestAvailable)
                    {
                        // Planks beyond the quest count get 0. With three planks and two quests,
                        // the third plank is set to 0.
                        SingleSportLaneQuest q = i < quests.Count ? quests[i] : null;
                        int statePropertyValue = 0;
                        if (q != null)
                        {
                            bool completed = logic.GetSportsmenShortage(q) <= 0;
                            statePropertyValue =
                                (LaneQuest.State == LaneQuestState.ProgressAccumulation) || (LaneQuest.State == LaneQuestState.Tutorial) ?
                                    (completed ? 1 : 2) : 0;
                            if (q.Completed)
                            {
                                statePropertyValue = 0;
                            }
                        }
                        plank.RunTween(statePropertyValue);
                    }
                    else
                    {
                        // While the feature is locked, every plank returns to its default tween.
                        plank.RunTween(0/* default */);
                    }
                }
            }
        }
        #endregion Board

        #region Overhead

        private void UpdateOverheadUI()
        {
            // Does nothing when the icon was never created in Start.
            if ((overheadIcon != null) && (overheadIcon.icon != null))
            {
                bool isQuestAvailable = logic.CanUseMyFeature;

                if (isQuestAvailable)
                {
                    // The cooldown look is used only while waiting for new quests. Every other
                    // state uses the normal board look.
                    OverheadUIDataBuildings.State state = LaneQuest.State == LaneQuestState.WaitForNewQuests ? OverheadUIDataBuildings.State.SportLaneQuestBoardCooldown : OverheadUIDataBuildings.State.SportLaneQuestBoard;
                    new OverheadUIDataBuildings()
                    {
                        state = state

                    }.ApplyData(overheadIcon.instance);
                }

                // Data is applied only while available; a locked feature hides the icon and leaves
                // its last data untouched.
                overheadIcon.icon.gameObject.SetActive(isQuestAvailable);
            }
        }

        /// <summary>
        /// Goes through the same guards as a city click: edit mode, other tutorials and lock state.
        /// </summary>
        void OnOverheadUIClick()
        {
            OnShowByCityClick();
        }

        #endregion Overhead
    }
}

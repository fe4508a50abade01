/*
 * Drives the visitor quest list and the selected visitor's person panel from VisitorQuestsManager
 * data, as a facade nested under PresentationQuests. The constructor wires the view's callbacks
 * and subscribes to static selection and type-change events and to the parent's character and
 * equipment interaction providers. OnDestroy removes the same subscriptions and must be called to
 * detach them. Full rebuilds go through ScheduleUpdateView, which runs one coroutine a frame
 * later, while selection and equipment changes refresh single items in place. List items carry the
 * visitor id in idx, with -1 marking an extra slot that opens the Style window.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using System;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD.PersonPanel;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using EA = GalraLio.MyGym.Data.Exercise;
using EST = GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Presentation.Quests
{
    public class PresentationQuestsVisitor : BasePresentationNested<VisitorQuestsManager, PresentationQuests>
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public VisitorQuestsUpdated VisitorQuestsUpdated { get; set; }
        [Inject] public LogicTrainers      LogicTrainers      { get; set; }
        [Inject] public WindowRequestSignal              WindowRequestSignal  { get; set; }
        [Inject] public Game Game { get; set; }

        private readonly VisitorQuestsView view;

        public PresentationQuestsVisitor(VisitorQuestsManager logic, PresentationQuests parentFacade) : base(logic, parentFacade)
        {
            view = gui.visitorQuests;

            // Showing the list only schedules a rebuild; UpdateViewJob fills the content on the
            // next frame.
            view.OnUpdateContentOnShow_Callback = ScheduleUpdateView;
           
            view.OnItemSelected_Callback = OnItemSelected;
            // The live update callback refreshes only timers and skip prices, not the list layout.
            view.OnLiveUpdate_Callback = UpdateTimers;
            
            view.OnHide_Callback = OnHide;
            
            StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnSetSelectionEvent;
            StaticEvent<CharacterTypeChangedEvent.Delegate, Person>.Event += OnCharacterTypeChangedEvent;
            parent.characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
            parent.characterInteractionProvider.onCharacterDeselected += OnCharacterDeselected;
            parent.characterInteractionProvider.onEndExercise += OnEndExercise;
            parent.equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
            parent.equipmentInteractionProvider.onEquipmentDeselected += OnEquipmentDeselected;
        }

        public void OnDestroy()
        {
            StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnSetSelectionEvent;
            StaticEvent<CharacterTypeChangedEvent.Delegate, Person>.Event -= OnCharacterTypeChangedEvent;
            parent.characterInteractionProvider.onCharacterSelected -= OnCharacterSelected;
            parent.characterInteractionProvider.onCharacterDeselected -= OnCharacterDeselected;
            parent.characterInteractionProvider.onEndExercise -= OnEndExercise;                
            parent.equipmentInteractionProvider.onEquipmentSelected -= OnEquipmentSelected;
            parent.equipmentInteractionProvider.onEquipmentDeselected -= OnEquipmentDeselected;
        }

        /// <summary>
        /// Sets the "quests/capacity" counter; for example, 4 quests and a style capacity of 6 give
        /// "4/6". The same pair is sent through VisitorQuestsUpdated. Once the player reaches the
        /// first style expand level, one extra item is appended in next-visitor mode, showing the
        /// style level needed for the next visitor given the current total style points.
        /// </summary>
        private void UpdateStyleAndCapacity()
        {
            int styleCapacity = RoomManager.RoomCapacity.GetStyleCapacity(RoomType.Style);
            int goalsCount = logic.ActualQuestsCount();
            view.txtVisitorCount = $"{goalsCount}/{styleCapacity}";
            VisitorQuestsUpdated.Dispatch(goalsCount, styleCapacity);
            if (PlayerProfile.level >= RoomManager.RoomCapacity.GetFirstExpandLevel(RoomType.Style))
            {
                // This is called after UpdateViewJob sizes the list to the quest count, so the
                // extra item lands after the last quest item.
                view.UpdateItemsCount(view.items.Count + 1);
                VisitorQuestsViewItem lastItem = view.items[view.items.Count - 1];
                int totalStylePoints = RoomManager.RoomCapacity.GetTotalStylePoints(RoomType.Style);
                lastItem.SetNextVisitorMode(RoomManager.RoomCapacity.GetStyleLevelForNextVisitor(totalStylePoints));
                // idx -1 marks this slot, so OnItemSelected opens the Style window for it instead
                // of selecting a visitor.
                lastItem.idx = -1;
            }
        }
       
        /// <summary>
        /// Raised with the tapped item's idx, a visitor id, whether the item is in timer or normal
        /// mode.
        /// </summary>
        public event Action<int> SelectVisitorById;

        private void OnHide()
        {
            view.SetSelectedItem(null, false);
        }

        /// <summary>
        /// Non-null while a rebuild coroutine is pending; cleared at the end of UpdateViewJob.
        /// </summary>
        [CanBeNull] private IEnumerator updateViewJob;

        public void ScheduleUpdateView()
        {
            // Requests made while a job is pending are dropped, because that job reads the quest
            // data when it runs. Requests made before the game has started are ignored.
            if (updateViewJob == null && Game.HasStarted)
            {
                updateViewJob = UpdateViewJob();
                parent.StartCoroutine(updateViewJob);
            }
        }

        /// <summary>
        /// Refreshes the time and skip price for each quest by index, so view items must line up
        /// with logic.Quests. A short item list logs an error and skips the extra quests. Quests
        /// whose timer has run out keep their item as it is until the next rebuild.
        /// </summary>
        private void UpdateTimers()
        {
            if (logic.Quests == null)
            {
                Debug.LogError("PresentationQuestsVisitor logic.quests == null");
                return;
            }

            for (var i = 0; i < logic.Quests.Count; i++)
            {
	            var quest = logic.Quests[i];
                if (view.items.Count < i + 1)
                {
                    Debug.LogError($"Update timers error: quests.count is {logic.Quests.Count}, viewItem.count is {view.items.Count}, they should be equal! Skipping this quest");
                    continue;
                }
                var viewItem = view.items[i];
                if (quest == null || viewItem == null)
                {
                    Debug.LogError($"Update timers error: quest = {quest}, viewItem = {viewItem}");
                    continue;
                }
                var value = (float) quest.TimeLeft;
                if (value <= 0)
                    continue;

                var itemPrice = quest.SkipCost;
                viewItem.time = PrintHelper.GetTimeString(value);
                // The price falls back to 0 when the quest has no skip cost or no FitBucks amount.
                viewItem.skipPrice = itemPrice?.FitBucks()?.Amount ?? 0;
            }
        }

        /// <summary>
        /// Marks the item whose idx equals visitorId as selected and clears every other item.
        /// Nothing changes while the list is hidden.
        /// </summary>
        public void OnSelectVisitor(int visitorId)
        {
            if (view.isVisible)
            {
                var viewItemsCount = view.items.Count;
                for (var i = 0; i < viewItemsCount; i++)
                {
                    var viewItem = view.items[i];
                    viewItem.selected = visitorId == viewItem.idx;
                }
            }
        }

        /// <summary>
        /// Fills the person panel for a selected visitor. Persons that are not a PersonVisitor
        /// leave the panel unchanged, and a visitor without a quest logs an error and hides the
        /// panel.
        /// </summary>
        private void UpdateVisitorInfo(Person visitorObj)
        {
            var canUse = LogicTrainers.CanUseMyFeature.CanUse;
            var canHire = LogicTrainers.CanAssignSomeone;
            var visitor = visitorObj as PersonVisitor;
            var isTrainer = visitorObj is PersonTrainerClient trainer;
            if (visitor == null)
            {
                return;
            }

            if (visitor.HaveVisitorCard)
            {
                gui.hud.personPanel.ShowVisitor();
            }

            var panel = gui.hud.personPanel.visitor;
            var questLogic = visitor.visitorQuest;
            if (questLogic == null)
            {
                Debug.LogErrorFormat("Visitor id{0} {1} has no quest", visitor.id, visitor.name);
                panel.gameObject.SetActive(false);
                return;
            }

            var isAvailableTrainerLvl = LogicTrainers.IsAvailableWithSkill(questLogic.TrainerLevel);
            
            panel.personName = visitorObj.name;
            panel.portrait = visitorObj.GetActor().GetPortrait();
            // Assign is offered only if the trainer feature is usable, the visitor accepts a
            // trainer, some trainer can be assigned and one with the quest's trainer level is
            // available. For example, with the feature usable, no trainer assignable, a
            // non-trainer client and an unfinished quest, only the "trainer not available" button
            // shows.
            panel.btnAssignTrainerOn = canUse && visitor.canAssignTrainer && canHire && isAvailableTrainerLvl;
            panel.workingWithTrainerOn = canUse && isTrainer;
            panel.btnTrainerNotAvailable = canUse && !canHire && !isTrainer && !questLogic.Completed;
            panel.btnNotTrainerWithSkill  = canUse && canHire && !isTrainer && !questLogic.Completed && !isAvailableTrainerLvl;
            panel.bgColor =  isTrainer ? gui.hud.personPanel.trainer.bgColor : Color.white;
            // Claim appears for a completed quest unless the visitor is a trainer client. Kick
            // appears only while the person is idle.
            panel.btnClaimOn = !isTrainer && questLogic.Completed;
            panel.btnKickOn = visitorObj.state == PersonState.Idle;
            // The panel has three task slots, and slots past ObjectivesCount are marked empty, so
            // a quest with 2 objectives leaves slot 2 empty.
            for (var i = 0; i < 3; i++)
            {
                if (i < questLogic.ObjectivesCount)
                {
                    var objective = questLogic.Objectives[i];
                    panel.tasks[i].empty = false;
                    panel.tasks[i].tier = 0;
                    // Exercise objectives show the exercise's icon and tier. Other types show the
                    // state icon for their exercise type with tier 0.
                    if (objective.Type == GalraLio.MyGym.Data.Quests.Visitor.VisitorQuestType.Exercise)
                    {
                        panel.tasks[i].exerciseSprite = SingletonResource<GUICollections>.instance.exerciseSpritesList.array[objective.Exercise.icon];
                        panel.tasks[i].tier = objective.Exercise.tier;
                    }
                    else
                    {
                        panel.tasks[i].exerciseSprite = SingletonResource<GUICollections>.instance.stateSpritesList.array[GUICollections.GetIconIdxForExerciseType(questLogic.Objectives[i].ExerciseType)];
                    }
                    panel.tasks[i].txtCount = FormatVisitorQuestObjectiveProgress(objective);
                    panel.tasks[i].done = objective.Completed;
                }
                else
                {
                    panel.tasks[i].empty = true;
                }

                // The reward shows an estimate for the selected equipment when equipment is
                // selected and its actor is found; otherwise it shows the quest's base reward.
                IEquipmentActor equipmentActor = null;
                if (parent.equipmentInteractionProvider.selectedEquipmentId != EST.EquipmentData.InvalidId)
                {
                    equipmentActor = parent.equipmentInteractionProvider.GetEquipmentActor(parent.equipmentInteractionProvider.selectedEquipmentId);
                }
                if (equipmentActor != null)
                {
                    panel.SetQuestReward(questLogic.CalculateEstimatedRewardsForEquipment(equipmentActor.equipmentInfo), questLogic.ShouldBecomeSportsman);
                }
                else
                {
                    panel.SetQuestReward(questLogic.Reward, questLogic.ShouldBecomeSportsman);
                }
            }
        }

        private void OnSetSelectionEvent(Person visitorObj, bool selected, bool focus)
        {
            // Deselection does not touch the panel.
            if (visitorObj is PersonVisitor && selected)
            {
                UpdateVisitorInfo(visitorObj);
            }
        }

        private void OnCharacterTypeChangedEvent(Person visitorObj)
        {
            if (visitorObj is PersonVisitor)
            {
                UpdateVisitorInfo(visitorObj);
            }
        }

        private void OnEndExercise(IPersonInfo personInfo, int equipmentId, EA exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            var visitor = personInfo as PersonVisitor;                
            // Only the currently selected visitor is refreshed; for a non-visitor the id is null
            // and the comparison fails. The refresh goes through parent.DelayedInvoke rather than
            // running at once.
            if (visitor?.id == parent.characterInteractionProvider.selectedCharacterId)
            {
                parent.DelayedInvoke(() =>
                {
                    UpdateVisitorInfo(visitor);
                });
            }
        }

        private void OnCharacterSelected(IPersonInfo personInfo, bool focus)
        {
            PersonSelectionChanged(personInfo.id, true);
        }

        private void OnCharacterDeselected(IPersonInfo personInfo)
        {
            PersonSelectionChanged(personInfo.id, false);
        }

        /// <summary>
        /// Both selecting and deselecting equipment refresh the selected visitor's reward estimate.
        /// </summary>
        private void OnEquipmentSelected(int equipmentId, EST.Info.IEquipmentInfo equipmentInfo)
        {
            EquipmentSelectionChanged(equipmentId);
        }

        private void OnEquipmentDeselected(int equipmentId)
        {
            EquipmentSelectionChanged(equipmentId);
        }

        private void OnItemSelected(VisitorQuestsViewItem item)
        {
            if (item != null)
            {
                // Once the expansion level is reached, idx -1 is the extra next-visitor slot, so
                // it opens the Style window. Any other item raises SelectVisitorById, timer items
                // included. Null items are ignored.
                if (PlayerProfile.level >= RoomManager.RoomCapacity.GetFirstExpandLevel(RoomType.Style) && item.idx == -1)
                {
                    WindowRequestSignal.Dispatch(new Style());                    
                }
                else
                {
                    SelectVisitorById?.Invoke(item.idx);
                }
            }
        }

        /// <summary>
        /// The reward estimate uses the selected equipment only when this item is selected,
        /// equipment is selected and its actor exists. Otherwise the base quest reward is shown.
        /// </summary>
        private void UpdateNormalModeItem(VisitorQuestLogic quest, VisitorQuestsViewItem viewItem)
        {
            EST.Info.IEquipmentInfo equipmentInfo = null;
            if (parent.equipmentInteractionProvider.selectedEquipmentId != EST.EquipmentData.InvalidId && viewItem.selected)
            {
                var equipmentActor = parent.equipmentInteractionProvider.GetEquipmentActor(parent.equipmentInteractionProvider.selectedEquipmentId);
                if (equipmentActor != null)
                {
                    equipmentInfo = equipmentActor.equipmentInfo;
                }
            }

            viewItem.SetNormalMode(
                quest.ObjectivesCount, quest.ObjectivesCompleted,
                equipmentInfo != null ? quest.CalculateEstimatedRewardsForEquipment(equipmentInfo) : quest.Reward,
                quest.ShouldBecomeSportsman
            );
        }

        /// <summary>
        /// Waiting one frame lets several ScheduleUpdateView calls in the same frame share one
        /// rebuild. The list is then resized to the quest count. Each item is set to timer mode
        /// while time is left, or to normal mode with its selection, reward and visitor name.
        /// </summary>
        private IEnumerator UpdateViewJob()
        {
            yield return null;
            if (view.isVisible)
            {
                List<VisitorQuestLogic> quests = logic.Quests;
                view.UpdateItemsCount(quests.Count);
                for (var i = 0; i < quests.Count; i++)
                {
                    var quest = quests[i];
                    var viewItem = view.items[i];
                    viewItem.isTrainerClient = LogicTrainers.IsTrainerClient(quest.VisitorId);
                    var value = (float) quest.TimeLeft;
                    if (value > 0)
                    {
                        var itemPrice = quest.SkipCost;
                        viewItem.SetTimerMode();
                        viewItem.time = PrintHelper.GetTimeString(value);
                        viewItem.skipPrice = itemPrice?.FitBucks()?.Amount ?? 0;
                        // The skip handler asks the quest to skip itself through ISkippable, with
                        // a null argument.
                        viewItem.skipHandler += () => ((ISkippable) quest).TrySkipAsync(null);
                        viewItem.idx = quest.VisitorId;
                    }
                    else
                    {
                        viewItem.selected = parent.characterInteractionProvider.selectedCharacterId == quest.VisitorId;
                        UpdateNormalModeItem(quest, viewItem);
                        var actor = parent.characterInteractionProvider.GetCharacterActorBy(quest.VisitorId);
                        // An empty name is shown when no actor is found for the visitor.
                        viewItem.visitorName = actor != null ? actor.personInfo.name : string.Empty;
                        // Each item gets its visitor id, and selection lookups match on it.
                        viewItem.idx = quest.VisitorId;
                    }
                }
            }
            // This runs even when the list is hidden, so the counter and VisitorQuestsUpdated are
            // refreshed either way. Clearing the job afterwards lets the next request start a new
            // rebuild.
            UpdateStyleAndCapacity();
            updateViewJob = null;
        }

        /// <summary>
        /// Only normal-mode items are considered. The first one whose idx matches gets its
        /// selection and reward refreshed, then the loop stops.
        /// </summary>
        private void PersonSelectionChanged(int personId, bool selected)
        {
            if (view.isVisible)
            {
                foreach (VisitorQuestsViewItem viewItem in view.items)
                {
                    if (viewItem.itemType == VisitorQuestsViewItem.ItemType.Normal && viewItem.idx == personId)
                    {
                        viewItem.selected = selected;
                        var quest = logic.GetVisitorQuest(personId);
                        if (quest != null)
                        {
                            UpdateNormalModeItem(quest, viewItem);
                        }
                        break;
                    }
                }
            }
        }

        private void EquipmentSelectionChanged(int equipmentId)
        {
            // The id passed in is not used. The item refreshed is the one for the selected
            // character, and nothing happens when no character is selected or the list is hidden.
            if (view.isVisible && parent.characterInteractionProvider.selectedCharacterId != PersonData.InvalidId)
            {
                foreach (VisitorQuestsViewItem viewItem in view.items)
                {
                    if (viewItem.itemType == VisitorQuestsViewItem.ItemType.Normal && viewItem.idx == parent.characterInteractionProvider.selectedCharacterId)
                    {
                        var quest = logic.GetVisitorQuest(viewItem.idx);
                        if (quest != null)
                        {
                            UpdateNormalModeItem(quest, viewItem);
                        }
                    }
                }
            }
        }

        private string FormatVisitorQuestObjectiveProgress(VisitorQuestObjectiveLogic quest)
        {
            // Gives "done/goal"; for example, 2 of 5 iterations reads "2/5".
            return string.Format($"{quest.IterationsDone}/{quest.IterationsGoal}");
        }
    }
}

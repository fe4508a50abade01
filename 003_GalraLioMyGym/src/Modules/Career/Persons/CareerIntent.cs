/*
 * Runs a careerist persona's in-game behaviour: how it reacts to clicks, single exercises,
 * training sequences, level-ups, and resuming whichever activity was saved. Start registers signal
 * listeners and interaction handlers, and CleanUp removes them. The floor and exercise handlers
 * are taken away while an exercise or sequence part runs and put back when it finishes, so the
 * player cannot redirect the careerist mid-exercise. Each activity queues tasks on the person's
 * Queue and leaves a one-shot currentOverheadClickAction behind. That action runs on the next
 * click on this careerist's view or when a mini-game starts. currentExerciseTask holds whichever
 * equipment task is running, whether it came from a single exercise or a sequence slot.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.MyGym.Modules.Career.MiniGames;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Modules.Career.Persons.Reward;
using GalraLio.MyGym.Modules.Career.Persons.Tasks;
using GalraLio.MyGym.Modules.Career.Persons.Training;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Persons.Intents;
using GalraLio.MyGym.Persons.Tasks;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.Modules.Career.Persons {
    public class CareerIntent : PersonIntent {
        [Inject] public TrainingSequenceStarted TrainingSequenceStarted { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public IPersonaSpawner PersonaSpawner { get; set; }
        [Inject] public ISelector Selector { get; set; }
        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public InteractionHub InteractionHub { get; set; }
        [Inject] public SelectableSelectionChanged SelectableSelectionChanged { get; set; }
        [Inject] public TrainingSequenceEnded TrainingSequenceEnded { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public IDateTime DateTime { get; set; }
        [Inject] public IExerciseEnergyCostGetter EnergyCostGetter { get; set; }
        [Inject] public ICareerEquipConfigGetter CareerEquipConfigGetter { get; set; }
        [Inject] public IEquipmentSubscription EquipmentSubscription { get; set; }
        [Inject] public strange.extensions.injector.impl.LazyInject<IEquipmentInteractionProvider> EquipmentInteractionProvider { get; set; }
        [Inject] public CareerConfig CareerConfig { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }
        [Inject] public DataTables DataTables { get; set; }
        [Inject] public CareeristReadyToLevelUp CareeristReadyToLevelUp { get; set; }
        [Inject] public StartMiniGame StartMiniGame { get; set; }
        [Inject] public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }
        private readonly Careerist careerist;
        /// <summary>
        /// Selection handler, registered in Start and removed only in CleanUp, so the careerist
        /// stays clickable during exercises.
        /// </summary>
        private IHandler clickHandler;
        /// <summary>
        /// A null value means not registered. AddHandlers registers a handler only when its field
        /// is null, so repeated calls never add duplicates, and RemoveHandlers sets the fields back
        /// to null.
        /// </summary>
        private IHandler clickOnExerciseHandler;
        private IHandler clickOnFloorHandler;
        /// <summary>
        /// Exercise of the current gym slot. It supplies the tier of the sequence task and the key
        /// used to unsubscribe once equipment is found.
        /// </summary>
        private Exercise currentExerciseFromTrainingProgram;
        private UseEquipmentPersonTask currentExerciseTask;
        private Equipment equipment;
        private IEquipmentActor equipmentActor;
        /// <summary>
        /// Copied from the part-switch event. When true, DoWhenExerciseBecomesAvailable queues no
        /// walk to the equipment before the use task.
        /// </summary>
        private bool shouldStartExerciseImmediately;
        /// <summary>
        /// Equipment id restored from a save. It is passed to the subscription for the next gym
        /// slot and then cleared, so only that one slot prefers it.
        /// </summary>
        private int? preferredEquipId;
        /// <summary>
        /// One-shot action shown as an overhead icon. InvokeOverheadAction runs it at most once and
        /// then clears it.
        /// </summary>
        private System.Action currentOverheadClickAction;

        public CareerIntent(Careerist careerist) => this.careerist = careerist;
        
        /// <summary>
        /// Null when no exercise task is running; set by both the single-exercise path and the
        /// sequence path.
        /// </summary>
        public UseEquipmentPersonTask UseEquipmentPersonTask => currentExerciseTask;
        /// <summary>
        /// Set to true when a single exercise starts, but cleared only when the player clicks the
        /// completion icon, not when the exercise itself ends.
        /// </summary>
        public bool IsDoingSingleExercise { get; set; }

        protected override void Start() {
            SwitchClothes();
            TrainingSequenceStarted.AddListener(OnTrainingSequenceStarted);
            TrainingSequenceEnded.AddListener(OnTrainingSequenceEnded);
            CareeristReadyToLevelUp.AddListener(OnCareeristReadyToLevelUp);
            StartMiniGame.AddListener(OnStartMiniGame);
            SelectableSelectionChanged.AddListener(SelectionChanged);
            AddSelectHandler();
            AddHandlers();
        }

        /// <summary>
        /// Ignores other careerists and careerists that cannot level up yet. Otherwise it queues
        /// the level-up icon and arms a click action that does the actual level-up.
        /// </summary>
        public void OnCareeristReadyToLevelUp(Careerist guy) {
            if (guy != careerist) return;
            if (!careerist.ExpLevel.CanLevelUp) return;
            Queue.AddTasksAndStartNext(new ShowCareeristLevelUpTask(new IconClickedInteractionEvent {
                                         View = View
                                     }));
            currentOverheadClickAction = () => {
                View.RemoveAnyOverheadIcon();
                // CanLevelUp is checked again because the action runs later, on a click, and the
                // state may have changed since the icon appeared.
                if (!careerist.ExpLevel.CanLevelUp) return;
                careerist.ExpLevel.LevelUpManually();
                Rewarder.GiveReward(new RewardOptions {
                                        Reward = new Reward.CareerExpReward(),
                                        Particles = OptionalPosition.Empty,
                                        Explosion = OptionalPosition.MouseWorldPosition
                                    });
                // Tutorial sequences start after the reward only when no tutorial is already
                // running.
                if (!LogicTutorial.IsAnyTutorialRunning) {
                    LogicTutorial.StartNeededSequences();
                }
            };
        }
        
        /// <summary>
        /// Marks the appearance as not interactable and gives it the club costume with no sportsman
        /// type. RebuildAppearance must come last so the view actually shows the changes.
        /// </summary>
        private void SwitchClothes() {
            var appearance = View.Appearance;
            appearance.viewType = PersonAppearance.ViewType.NOT_INTERACTABLE;
            appearance.bodyType = PersonAppearance.BodyType.BLACK_OFF;
            PersonaSpawner.UpdateToClubCostume(ref appearance, SportsmanType.NONE);
            View.RebuildAppearance();
        }

        /// <summary>
        /// Both handlers fire only while this careerist's person is the selected one.
        /// </summary>
        private void AddHandlers() {
            if (clickOnFloorHandler == null) {
                clickOnFloorHandler = InteractionHub.Handle<FloorClickedInteractionEvent>()
                                                    .WhenSelected<Persona>(View.Person)
                                                    .With(ClickedOnFloor);
            }

            if (clickOnExerciseHandler == null) {
                clickOnExerciseHandler = InteractionHub.Handle<ExerciseSelectorClickInteractionEvent>()
                                                       .WhenSelected<Persona>(View.Person)
                                                       .With(OnExerciseSelected);
            }
        }

        /// <summary>
        /// This handler receives clicks on every person view, so OnPersonClicked filters them.
        /// </summary>
        private void AddSelectHandler() {
            if (clickHandler == null) {
                clickHandler = InteractionHub.Handle<ClickInteractionEvent<PersonView>>()
                                             .With(OnPersonClicked);
            }
        }

        /// <summary>
        /// Returns true for every click, including clicks on other views. A click on this careerist
        /// selects it and runs any pending overhead action.
        /// </summary>
        public bool OnPersonClicked(ClickInteractionEvent<PersonView> clickEvent) {
            if (clickEvent.View != View) return true;
            var persona = clickEvent.View.Person;
            Selector.Select(persona);
            InvokeOverheadAction();
            return true;
        }

        private void InvokeOverheadAction() {
            currentOverheadClickAction?.Invoke();
            currentOverheadClickAction = null;
        }

        private bool OnExerciseSelected(ExerciseSelectorClickInteractionEvent ev, Persona persona) {
            var exerciseActor = ev.View;
            // Assumes the clicked actor's equipmentInfo is an Equipment; the cast throws
            // otherwise.
            var exerciseEquip = (Equipment) exerciseActor.equipmentInfo;
            var exerciseTier = ev.Tier;

            // Started without awaiting, so the handler returns before energy is spent. It returns
            // false, unlike the floor and click handlers, which return true.
            UseSingleEquipAsync(persona, exerciseEquip, exerciseActor, exerciseTier);
            return false;
        }

        /// <summary>
        /// Energy is spent first; if spending fails, nothing else changes. Otherwise the careerist
        /// is locked into the exercise: the flag is set, energy is paused, the person and the
        /// equipment selection (-1) are deselected, and the handlers are removed. The equipment is
        /// then booked, the walk starts, and three tasks are queued in order: use the equipment,
        /// run the completion callback, then walk to the equipment destination again.
        /// </summary>
        private async Task UseSingleEquipAsync(
            Persona persona,
            Equipment equip,
            IEquipmentActor equipActor,
            int exerciseTier) {
            var energyCost = EnergyCostGetter.GetEnergyCostOfSingle(equip);
            var energyWasSpentSuccessfully = await careerist.TrySpendEnergy(energyCost, "Exercise", null);
            if (!energyWasSpentSuccessfully) {
                return;
            }

            // exerciseTier is used directly as an index into the equipment's exercise list.
            Exercise exercise = equip.estateType.exercises[exerciseTier];
            IsDoingSingleExercise = true;
            careerist.StartSingleExercise(exercise, true);
            careerist.Energy.Pause();
            Selector.Deselect(persona);
            EquipmentManager.SelectEquipmentRequest(-1);
            RemoveHandlers();

            equip.SchedulePendingExercise(ignoreState: false);
            persona.TryToGoTo(
                new EquipmentDestination(
                    equip,
                    -1,
                    0));
            // Duration comes from config in minutes; for example, DurationMin 30 gives a 30-minute
            // task.
            var duration = System.TimeSpan.FromMinutes(CareerEquipConfigGetter.GetEquipConfigForSingle(exercise).DurationMin);
            // StartedAt is the current UTC time. ContinueSingleExercise later measures elapsed
            // time from the saved value.
            currentExerciseTask = CreateUseEquipmentTask(equip, exerciseTier, duration, DateTime.UtcNow);
            Queue.AddTasks(
                currentExerciseTask
                                   );
            Queue.AddTasks(
                new CallbackTask {
                                     Callback = () => OnSingleExerciseCompleted(exercise)
                                 }
                       );
            Queue.AddTasks(
                new GoToPersonTask(new EquipmentDestination(equip, -1, 0), MovementSettings.Default)
                       );
            // Saves once the tasks are queued.
            SaveRequested.Dispatch(SaveType.Config);
        }

        /// <summary>
        /// Wraps the task in a manual-training skip object. The binder injects it before it is
        /// attached, so its own dependencies are set.
        /// </summary>
        private UseEquipmentPersonTask CreateUseEquipmentTask(
            IEquipmentInfo equip,
            int exerciseTier,
            System.TimeSpan duration,
            System.DateTime? startedAt) {
            var task = new UseEquipmentPersonTask {
                                                      EquipmentInfo = equip,
                                                      Tier = exerciseTier,
                                                      Duration = duration,
                                                      StartedAt = startedAt
                                                  };
            var skippable = new GymExerciseManualTrainingSkip() {
                                                                   ExerciseTask = task
                                                               };
            Binder.injector.Inject(skippable);
            task.Skippable = skippable;
            return task;
        }

        /// <summary>
        /// Runs from the queued callback, or directly on resume once the time has already passed.
        /// It queues the completion icon and resets StartedAt to DateTime.MinValue. Clearing
        /// IsDoingSingleExercise and currentExerciseTask is left to the icon click. Energy
        /// restoring and the handlers come back straight away.
        /// </summary>
        private void OnSingleExerciseCompleted(Exercise exercise) {
            Queue.AddTasks(new ShowTrainingSequenceCompleteTask(new IconClickedInteractionEvent {
                                                                                                   View = View
                                                                                               }));
            if (currentExerciseTask != null) {
                currentExerciseTask.StartedAt = System.DateTime.MinValue;
            }

            careerist.FinishSingleExercise(exercise);
            currentOverheadClickAction = () => {
                View.RemoveAnyOverheadIcon();
                IsDoingSingleExercise = false;
                currentExerciseTask = null;
            };
            careerist.Energy.Unpause();
            AddHandlers();
        }

        private void SelectionChanged(ISelectable selectable, bool isSelected) {
            if (selectable == View.Person) {
                // Searches the scene for the GUIRoot on every selection change of this person,
                // then shows or hides the exercise selector panel.
                Object.FindObjectOfType<GUIRoot>().hud.exerciseSelectorPanel.SetActiveMode(isSelected);
            }
        }

        private bool ClickedOnFloor(FloorClickedInteractionEvent floorClickedEvent, Persona persona) {
            persona.TryToGoTo(floorClickedEvent.Destination);
            return true;
        }

        /// <summary>
        /// The signals are null-checked because CleanUp may run before injection. Handlers are
        /// removed last.
        /// </summary>
        protected override void CleanUp() {
            base.CleanUp();
            TrainingSequenceStarted?.RemoveListener(OnTrainingSequenceStarted);
            TrainingSequenceEnded?.RemoveListener(OnTrainingSequenceEnded);
            CareeristReadyToLevelUp?.RemoveListener(OnCareeristReadyToLevelUp);
            StartMiniGame?.RemoveListener(OnStartMiniGame);
            RemoveHandlers();
            RemoveSelectHandlers();
        }

        /// <summary>
        /// The hub is given the current handler references, even when they are already null.
        /// Clearing them afterwards is what lets AddHandlers register them again.
        /// </summary>
        private void RemoveHandlers() {
            InteractionHub.RemoveHandler(clickOnFloorHandler);
            InteractionHub.RemoveHandler(clickOnExerciseHandler);
            clickOnFloorHandler = null;
            clickOnExerciseHandler = null;
        }
        
        private void RemoveSelectHandlers() {
            InteractionHub.RemoveHandler(clickHandler);
            clickHandler = null;
        }

        /// <summary>
        /// Starting a mini-game runs the pending overhead action (level-up, or completion cleanup)
        /// as if the icon had been clicked.
        /// </summary>
        private void OnStartMiniGame(MiniGameOptions gameOptions) {
            InvokeOverheadAction();
        }

        // Training sequence
        private void OnTrainingSequenceStarted(TrainingSequence sequence, Careerist guy) {
            // Reacts only to its own careerist: pauses energy, hooks the sequence's Complete and
            // PartSwitched events, and records the sequence.
            if (guy != careerist) return;
            guy.Energy.Pause();
            sequence.Complete += OnSequenceComplete;
            sequence.PartSwitched += OnSequencePartSwitched;
            CurrentSequence = sequence;
            IsDoingTrainingSequence = true;
        }

        public TrainingSequence CurrentSequence { get; set; }
        public bool IsDoingTrainingSequence { get; set; }

        private void OnTrainingSequenceEnded(TrainingSequence sequence, Careerist guy) {
            if (guy != careerist) return;
            // ForceTask, rather than AddTasks, removes the overhead icon.
            Queue.ForceTask(new RemoveAnyOverheadTask());
            CurrentSequence = null;
            IsDoingTrainingSequence = false;
        }

        /// <summary>
        /// Armed as the overhead action when a sequence completes; it clears the icon and finishes
        /// the training on the careerist.
        /// </summary>
        private void CompleteCurrentTraining() {
            View.RemoveAnyOverheadIcon();
            careerist.FinishCurrentTraining();
        }

        /// <summary>
        /// Queues the completion icon and arms CompleteCurrentTraining. If an equipment task is
        /// still running, it also sends the careerist to the "visitor_lobby" zone. EndSequencePart
        /// then forces that task over. Energy, the handlers and a save follow.
        /// </summary>
        private void OnSequenceComplete(bool shouldStartImmediatly) {
            Queue.AddTasks(new ShowTrainingSequenceCompleteTask(new IconClickedInteractionEvent {
                                                                                                   View = View
                                                                                               }));
            currentOverheadClickAction = CompleteCurrentTraining;
            if (currentExerciseTask != null) {
                Queue.AddTasks(
                    new GoToPersonTask(new ZoneDestination("visitor_lobby"), MovementSettings.Default)
                              );
            }

            EndSequencePart();
            careerist.Energy.Unpause();
            AddHandlers();
            SaveRequested.Dispatch(SaveType.Config);
        }

        /// <summary>
        /// Ends the previous part's task before reading the new current slot. A null slot
        /// subscribes to nothing. A gym slot subscribes to equipment availability, using
        /// preferredEquipId once. The handlers are removed in every case.
        /// </summary>
        private void OnSequencePartSwitched(bool shouldStartImmediately) {
            EndSequencePart();
            var exercise = careerist.TrainingSequence.CurrentSlot;
            shouldStartExerciseImmediately = shouldStartImmediately;
            switch (exercise) {
                case null:
                    break;
                case GymExerciseTrainingSlot gymExerciseTrainingSlot:
                    currentExerciseFromTrainingProgram = gymExerciseTrainingSlot.Exercise;
                    EquipmentSubscription.SubscribeToExercise(
                        currentExerciseFromTrainingProgram,
                        DoWhenExerciseBecomesAvailable,
                        true,
                        preferredEquipId
                                                             );
                    preferredEquipId = null;
                    break;
            }
            RemoveHandlers();
        }

        /// <summary>
        /// Called by the equipment subscription. If booking fails, it returns before unsubscribing,
        /// so a later availability call can try again. On success, the careerist walks to the
        /// equipment first unless told to start immediately; that walk gets priorityDelta 10. A use
        /// task with a training-sequence skip is then queued, and the subscription is dropped.
        /// </summary>
        private void DoWhenExerciseBecomesAvailable(IEquipmentInfo equipmentInfo) {
            var equip = (Equipment) equipmentInfo;
            bool success = equip.SchedulePendingExercise(ignoreState: false);
            if (!success) return;
            if (!shouldStartExerciseImmediately) {
                var settings = MovementSettings.Default;
                settings.priorityDelta = 10;
                Queue.AddTasks(new GoToPersonTask(new EquipmentDestination(equipmentInfo, -1, 0), settings));
            }
            var equipmentActor = EquipmentInteractionProvider.Value.ActorOf(equipmentInfo);
            // Duration TimeSpan.MaxValue gives the task no fixed end; EndSequencePart ends it by
            // setting ForceOver.
            var task = new UseEquipmentPersonTask {
                                                      EquipmentInfo = equip,
                                                      EquipmentActor = equipmentActor,
                                                      Tier = currentExerciseFromTrainingProgram.tier,
                                                      Duration = System.TimeSpan.MaxValue
                                                  };
            var skippable = new TrainingSequenceSkip {
                                                         ExerciseTask = task,
                                                         TrainingSequence = careerist.TrainingSequence
                                                     };
            Binder.injector.Inject(skippable);
            task.Skippable = skippable;
            Queue.AddTasks(task);
            EquipmentSubscription.UnsubscribeFromExercise(currentExerciseFromTrainingProgram, DoWhenExerciseBecomesAvailable);
            currentExerciseTask = task;
        }

        /// <summary>
        /// Does nothing when no task is running.
        /// </summary>
        private void EndSequencePart() {
            if (currentExerciseTask != null) {
                currentExerciseTask.ForceOver = true;
                currentExerciseTask = null;
            }
        }

        /// <summary>
        /// Resumes a saved single exercise. Elapsed time is now minus startedAt: with a 30-minute
        /// duration, a start 40 minutes ago completes at once, while a start 10 minutes ago resumes
        /// with the original startedAt, leaving 20 minutes. A missing equipment id, or an id that
        /// matches no equipment, logs an error and returns with nothing changed.
        /// </summary>
        public void ContinueSingleExercise(System.DateTime startedAt, int? equipId, int exerciseId) {
            var alreadyPassed = DateTime.UtcNow - startedAt;
            var exercise = DataTables.exercises[exerciseId];
            var duration = System.TimeSpan.FromMinutes(CareerEquipConfigGetter.GetEquipConfigForSingle(exercise).DurationMin);
            if (alreadyPassed > duration) {
                OnSingleExerciseCompleted(exercise);
                return;
            }
            if (!equipId.HasValue) {
                Debug.LogError($"Exercise should still be executing, but the equip id wasn't saved for careerist {View.Person.Name}");
                return;
            }

            var exerciseEquip = EquipmentManager.FindEquipmentById(equipId.Value);
            if (exerciseEquip == null) {
                Debug.LogError($"Well, I didn't found equipment with id {equipId} when deserializing single exercise of Careerist {View.Person.Name}");
                return;
            }
            IsDoingSingleExercise = true;
            careerist.StartSingleExercise(exercise, true);
            careerist.Energy.Pause();
            RemoveHandlers();

            // Unlike a new exercise, this booking uses ignoreState: true.
            exerciseEquip.SchedulePendingExercise(ignoreState: true);
            // The task tier is exercise.tier minus one; for example, an exercise with tier 2
            // resumes with task Tier 1.
            int exerciseTier = exercise.tier - 1;
            currentExerciseTask = CreateUseEquipmentTask(exerciseEquip, exerciseTier, duration, startedAt);
            Queue.AddTasks(
                currentExerciseTask
                                   );
            Queue.AddTasks(
                new CallbackTask {
                                     Callback = () => OnSingleExerciseCompleted(exercise)
                                 }
                       );
            Queue.AddTasks(
                new GoToPersonTask(new EquipmentDestination(exerciseEquip, -1, 0), MovementSettings.Default)
                       );
        }

        /// <summary>
        /// Rebuilds the sequence from the saved exercise ids, filling slots 0, 1, 2 and so on in
        /// list order; for example, [5, 9] puts exercise 5 in slot 0 and exercise 9 in slot 1.
        /// preferredEquipId is set before the sequence starts so it is in place for the next
        /// OnSequencePartSwitched.
        /// </summary>
        public void ContinueTrainingSequence(System.DateTime startedAt, List<int> exercisesIds, int? equipId) {
            var sequence = new TrainingSequence {
                                                    DateTime = DateTime
                                                };
            var slot = 0;
            foreach (var exerciseId in exercisesIds) {
                var exercise = DataTables.exercises[exerciseId];
                sequence.FillSlot(new GymExerciseTrainingSlot(exercise, CareerConfig), slot++);
            }

            preferredEquipId = equipId;
            careerist.StartTrainingSequence(sequence, startedAt);
        }
    }
}

/*
 * Models one gym character whose saved state sits in a PersonData record and whose behaviour is a
 * task tree driven through UpdateTask. A new person is set up through OnCreated and OnPostCreate,
 * a loaded one through OnRestored, OnLoaded and OnPostLoad; it leaves through LeaveRoom, Kill and
 * Destroy. An exercise is booked on equipment (WorkoutPending), started (Workout) and then ended
 * (ExerciseComplete), aborted or cancelled, and the equipment is told at each step. State and
 * exercise changes go out as static events, and all end times are read against the injected game
 * clock.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons.Characters;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Logic.Persons
{
    /// <summary>
    /// A character in the gym. Its state lives in PersonData (the save record); what it does is
    /// a tree of tasks run by UpdateTask. State changes and exercise steps are announced through
    /// the static person events, which the person manager forwards to the presentation.
    /// </summary>
    public abstract class Person : IPersonInfo, ISkippable
    {
        /// <summary>
        /// GoToQueue sends the person to the queue in InQueue state with no Entering step; NoMove
        /// enters without a walk and relies only on the task callbacks; the other two modes both
        /// walk to the lobby and are handled alike here.
        /// </summary>
        public enum EntranceMode { ImmediateEntrance, ImmediateEntranceFast, GoToQueue, NoMove }

        public enum IdleType { Idle, IdleWalking, IdleInteraction }

        /// <summary>
        /// The conversion constructor copies PersonManager, PlayerProfile, Game, SaveRequested and
        /// DateTime from the old role. SaveRequested, DateTime, EquipmentManager,
        /// ExerciseSpeededUp, PersonManager and SkipStrategy are all reached through null checks
        /// below, so a person without them still runs.
        /// </summary>
        [Inject] public IPersonManager PersonManager { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public Game Game { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }
        /// <summary>
        /// This property is named DateTime, so inside the class the bare name means the property
        /// rather than the type; that is why the code writes System.DateTime.MaxValue and similar
        /// in full.
        /// </summary>
        [Inject] public IDateTime DateTime { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public ExerciseSpeededUp ExerciseSpeededUp { get; set; }
        [Inject] public ISkipStrategy SkipStrategy { get; set; }

        /// <summary>
        /// Every saved field (state, position, booked equipment id, exercise times) is read and
        /// written here; Destroy hands this record back to the caller.
        /// </summary>
        protected PersonData data;
        /// <summary>
        /// Set by OnCreated, OnRestored or the conversion constructor; all calls through it use ?.,
        /// so a person without a presenter still works.
        /// </summary>
        protected IPresentationCharacterManager presenter;

        /// <summary>
        /// Root of the task tree; its head child is what the person does now.
        /// </summary>
        protected TaskRoot rootTask = new TaskRoot();
        /// <summary>
        /// Only the equipment id is kept in data, so after a load this object must be rebound by
        /// OnLoaded, ResumeExercise or RestoreWorkoutEquipment.
        /// </summary>
        public Equipment workoutEquipment { get; private set; }
        /// <summary>
        /// When set, overrides the manager's exercise skip settings; assigning null to SkipSettings
        /// goes back to them.
        /// </summary>
        private ISkipSettings customSkipSettings;

        public int id => data.id;
        public string name { get => data.name; set => data.name = value; }
        public PersonState state => data.state;
        public int level => data.level;
        public PersonAppearance appearance => data.appearance;
        public RoomType roomType => data.roomName;
        public string roomName => data.roomName.ToString();
        public RoomCoordinates position { get => data.position; set => data.position = value; }
        public float heading { get => data.heading; set => data.heading = value; }
        public DateTime spawnTime => data.spawnTime;
        public int workoutEquipmentId => data.workoutEquipmentId;
        public Exercise workoutExercise => data.workoutExercise;
        public ExerciseInitiator exerciseInitiator => data.exerciseInitiator;
        public DateTime exerciseEndTime => data.exerciseEndTime;
        public float exerciseTotalTime => data.exerciseTotalTime;
        public bool isTraining => data.isTraining;
        public bool isNotLeavingOrDead => data.isNotLeavingOrDead;
        public Task task => rootTask.HasChildren ? rootTask.Head : null;

        public IdleType idleType { get; set; }
        /// <summary>
        /// InvalidId means following nobody; Follow only records the id and settings and starts no
        /// walk itself.
        /// </summary>
        public int followingPersonId { get; private set; } = PersonData.InvalidId;
        public MovementSettings followMovementSettings { get; private set; }
        public virtual BalanceData.CharactersBalance.IdleSettingsBalance idleSettings =>
            DataTables.instance.balanceData.Characters.idleSettings;

        public ISkipSettings SkipSettings
        {
            get => customSkipSettings ?? PersonManager?.ExerciseSkipSettings;
            set => customSkipSettings = value;
        }

        /// <summary>
        /// Seconds left of the running or booked exercise on the game clock; 0 when not training.
        /// </summary>
        public float TimeLeft => !isTraining ? 0f
            : data.exerciseEndTime == System.DateTime.MaxValue ? float.MaxValue
            : Math.Max(0f, (float)(data.exerciseEndTime - Now).TotalSeconds);

        #region ISkippable (the running exercise)

        /// <summary>
        /// The running exercise as something the player can skip; null when not exercising.
        /// </summary>
        public ISkippable Skippable => state == PersonState.Workout ? this : null;

        /// <summary>
        /// The raw end: System.DateTime.MaxValue while the end is open (a pending booking or an
        /// endless exercise), MinValue once the exercise ended or was cleared.
        /// </summary>
        public DateTime EndTime => data.exerciseEndTime;
        /// <summary>
        /// An open-ended exercise reports float.MaxValue, as TimeLeft does.
        /// </summary>
        public float TotalTime => data.exerciseEndTime == System.DateTime.MaxValue ? float.MaxValue : data.exerciseTotalTime;

        /// <summary>
        /// Only a running exercise with a finite end and a skip strategy can be skipped; pending,
        /// open-ended or finished exercises get Disabled here and a null cost below.
        /// </summary>
        public SkipMode SkipMode => state == PersonState.Workout && data.exerciseEndTime != System.DateTime.MaxValue && SkipStrategy != null
            ? SkipStrategy.GetSkipMode(SkipSettings, TimeLeft)
            : SkipMode.Disabled;

        public ItemPrice SkipCost => state == PersonState.Workout && data.exerciseEndTime != System.DateTime.MaxValue && SkipStrategy != null
            ? SkipStrategy.GetSkipCost(SkipSettings, TimeLeft)
            : null;

        /// <summary>
        /// Skipped: the exercise ends now; time reduced or a paid part skip (GenericBooster, "Skip 50%"):
        /// it ends earlier by the skip ratio.
        /// </summary>
        public async System.Threading.Tasks.Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            if (state != PersonState.Workout || SkipStrategy == null)
                return SkipResult.Failed;
            // Caller settings apply to this skip only and are not stored in customSkipSettings.
            var settings = customSettings ?? SkipSettings;
            // Taken before the await, so a reduction uses the time left when the skip was asked
            // for: 600 s left and SkipRatio 0.5 move the end 300 s earlier, even if the strategy
            // took a few seconds.
            var timeLeft = TimeLeft;
            var result = await SkipStrategy.TrySkipAsync(settings, timeLeft, "Exercise");
            // After the await the state is checked again before a reduction, since the exercise
            // may have ended while the strategy ran.
            if (result == SkipResult.Skipped)
                DoSkipExercise();
            else if ((result == SkipResult.TimeReduced || result == SkipResult.GenericBooster) && state == PersonState.Workout)
                data.exerciseEndTime -= TimeSpan.FromSeconds(settings.SkipRatio * timeLeft);
            // A save is requested for whatever the strategy returned, failure included; only the
            // early refusal above saves nothing.
            SaveRequested?.Dispatch(SaveType.OnThisFrame);
            return result;
        }

        #endregion

        /// <summary>
        /// All exercise end times are set and compared against this clock; the system UTC time is
        /// used only when no IDateTime is injected.
        /// </summary>
        protected DateTime Now => DateTime?.UtcNow ?? System.DateTime.UtcNow;

        public abstract string spawnRoomZoneName { get; }
        public abstract string despawnRoomZoneName { get; }
        public abstract string lobbyRoomZoneName { get; }
        public abstract string idleZoneName { get; }

        public virtual bool isSelectable => data.isSelectable;
        /// <summary>
        /// Needs both the saved flag and CanSetTask, so a person who is busy or not Idle or
        /// ExerciseComplete cannot be directed.
        /// </summary>
        public virtual bool isPlayerControllable => data.isPlayerControllable && CanSetTask;
        public virtual bool canBeTrainedByPlayer => true;
        /// <summary>
        /// A new task is allowed only from Idle or ExerciseComplete, and only if the current top
        /// task, when there is one, lets itself be interrupted.
        /// </summary>
        public virtual bool CanSetTask => (data.state == PersonState.Idle || data.state == PersonState.ExerciseComplete) &&
                                          (task == null || task.Interruptable);
        public virtual bool CanPerformIdleRoutines => state == PersonState.Idle || state == PersonState.InQueue;
        public virtual bool CanPerformFullIdle => state == PersonState.Idle;
        public virtual bool useExtendedIdleAnimation => state != PersonState.InQueue && state != PersonState.None && CanSetTask;
        public virtual int stoppedAvoidanceDelta => 11;

        protected Person(PersonData personData)
        {
            data = personData;
        }

        /// <summary>
        /// Conversion constructor (visitor to sportsman, juicer or trainer client): the new role
        /// takes over the old one's place and running exercise.
        /// </summary>
        protected Person(PersonData personData, Person convertFrom) : this(personData)
        {
            // With no source this is the plain constructor and nothing is copied.
            if (convertFrom == null)
                return;
            PersonManager = convertFrom.PersonManager;
            PlayerProfile = convertFrom.PlayerProfile;
            Game = convertFrom.Game;
            SaveRequested = convertFrom.SaveRequested;
            DateTime = convertFrom.DateTime;
            // Only the equipment object is carried over; state, booking id and end time are read
            // from the new role's record, so that record must already hold them for the exercise
            // to go on.
            presenter = convertFrom.presenter;
            workoutEquipment = convertFrom.workoutEquipment;
        }

        #region Life cycle

        /// <summary>
        /// Appears at spawnZoneName or the class's spawn zone; false in the birth event marks a new
        /// person, while OnRestored sends true.
        /// </summary>
        public virtual void OnCreated(IPresentationCharacterManager presenter, string spawnZoneName = null)
        {
            this.presenter = presenter;
            var destination = new ZoneDestination(spawnZoneName ?? spawnRoomZoneName, roomType);
            presenter?.CreateCharacterRequest(this, destination);
            StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>.Send(this, false, destination);
        }

        public virtual void OnPostCreate(EntranceMode entranceMode)
        {
            EnterRoom(entranceMode);
        }

        /// <summary>
        /// A loaded person appears where it was saved.
        /// </summary>
        public void OnRestored(IPresentationCharacterManager presenter)
        {
            this.presenter = presenter;
            var destination = new CoordinatesDestination(data.position, data.heading);
            presenter?.CreateCharacterRequest(this, destination);
            StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>.Send(this, true, destination);
        }

        /// <summary>
        /// A saved exercise goes on with the booked equipment; a walk to equipment that was not
        /// reached is dropped and the person idles.
        /// </summary>
        public virtual void OnLoaded()
        {
            // The equipment is looked up by the saved id only when a booking exists, since the
            // object itself is not saved.
            var equipment = isTraining ? EquipmentManager?.FindEquipmentById(data.workoutEquipmentId) : null;
            // A running exercise resumes only when both its equipment and exercise were found; the
            // new TaskExercise is given just the person, the equipment and the clock.
            if (state == PersonState.Workout && equipment != null && data.workoutExercise != null)
            {
                workoutEquipment = equipment;
                SetTask(new TaskExercise(this, equipment, DateTime));
                return;
            }
            // A pending booking, or a running one whose equipment or exercise is gone, is dropped:
            // found equipment is released and the booking fields are cleared.
            if (isTraining)
            {
                equipment?.AbortExercise();
                ClearWorkout();
            }
            // A walk in cut short by the save counts as entering, as in EnterRoom.
            var entering = state == PersonState.Entering;
            // InQueue and ExerciseComplete survive the load; any other saved state, such as
            // Entering, Workout or Leaving, falls back to Idle.
            if (state != PersonState.Idle && state != PersonState.ExerciseComplete && state != PersonState.InQueue)
                ChangeState(PersonState.Idle);
            SetTask(new TaskIdle());
            // The entered event goes out after the person is Idle and idling, in the same order as
            // the walk callback in EnterRoom.
            if (entering)
                StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Send(this);
        }

        /// <summary>
        /// An exercise that ended while the game was closed is finished now.
        /// </summary>
        public virtual void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            // Tasks first learn how many seconds passed since the save; then an exercise whose end
            // passed meanwhile is finished with the offline and restored flags, e.g. an end at
            // 10:00 loaded at 10:05. An open-ended exercise is never finished here.
            rootTask.PostLoad((float)timePassedSinceSave.TotalSeconds);
            if (state == PersonState.Workout && data.exerciseEndTime != System.DateTime.MaxValue && data.exerciseEndTime <= loadTimeUTC)
                TryToEndExercise(out _, ExerciseFlags.EndsInOffline | ExerciseFlags.Restored);
        }

        public virtual void OnConverted(RoomType roomName, EntranceMode entranceMode)
        {
            // Only a real room change is stored and announced.
            if (roomName != roomType)
            {
                data.roomName = roomName;
                StaticEvent<CharacterTransferEvent.Delegate, Person, RoomType>.Send(this, roomName);
            }
            // The new role starts idling unless its state or an uninterruptible task forbids a new
            // task; a person with no task at all always gets the idle one.
            if (CanSetTask || task == null)
                SetTask(new TaskIdle());
        }

        /// <summary>
        /// Frees what the person holds and tells listeners it is gone; returns its save record.
        /// </summary>
        public virtual PersonData Destroy(bool gameEnd = false)
        {
            rootTask.SetTask(this, null);
            // At game end the equipment is not released and no death event is sent; the record
            // keeps its booking, so it is returned as it was.
            if (!gameEnd && isTraining && workoutEquipment != null)
                workoutEquipment.AbortExercise();
            workoutEquipment = null;
            if (!gameEnd)
                StaticEvent<CharacterDeathEvent.Delegate, int>.Send(id);
            return data;
        }

        /// <summary>
        /// Marks the person for removal; the manager destroys it at the end of the frame.
        /// </summary>
        public void Kill()
        {
            // A second Kill sends no second sentenced event.
            if (state == PersonState.Sentenced)
                return;
            ChangeState(PersonState.Sentenced);
            StaticEvent<CharacterSentencedEvent.Delegate, Person>.Send(this);
        }

        #endregion

        #region Room

        /// <summary>
        /// Walks from the spawn point to the lobby (or straight to the queue) and becomes Idle.
        /// </summary>
        public virtual void EnterRoom(EntranceMode? entranceMode = null, MovementSettings movementSettings = null)
        {
            // The queue path never enters the Entering state and sends no entered event from here.
            if (entranceMode == EntranceMode.GoToQueue)
            {
                EnterRoomQueue(lobbyRoomZoneName, false);
                return;
            }
            ChangeState(PersonState.Entering);
            // Reached or cut short, the walk counts as entering; the empty task tree then makes
            // UpdateTask start idling.
            Action<Task> entered = t =>
            {
                // The state check makes the entry count once even if both callbacks fire, and
                // skips it when something else, such as a kick, already changed the state.
                if (state != PersonState.Entering)
                    return;
                ChangeState(PersonState.Idle);
                StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Send(this);
            };
            // Interruptible, so the player may redirect a person still walking in; the abort
            // callback then still completes the entry.
            var taskDelegate = new TaskDelegate(new TaskDelegate.Settings
            {
                isInterruptable = t => true,
                onAborted = entered,
                onActivated = entered
            });
            // With NoMove the delegate gets no walk, and only its callbacks finish the entry.
            if (entranceMode != EntranceMode.NoMove)
                taskDelegate.AddTask(this, new TaskGoto(new ZoneDestination(lobbyRoomZoneName),
                    movementSettings ?? DataTables.instance.balanceData.Characters.Movement.EnteringRoom));
            SetTask(taskDelegate);
        }

        protected virtual void EnterRoomQueue(string roomNameQueueZone, bool run)
        {
            // Nothing here changes the state when the walk ends; the person stays InQueue until
            // something else moves it on.
            ChangeState(PersonState.InQueue);
            SetTask(new TaskGoto(new ZoneDestination(roomNameQueueZone),
                DataTables.instance.balanceData.Characters.Movement.MoveInQueue));
        }

        /// <summary>
        /// Walks to the despawn zone and is removed there.
        /// </summary>
        public virtual void LeaveRoom(bool kicked)
        {
            // Leaving again, or after being sentenced, does nothing, so the leaving event fires
            // only once.
            if (state == PersonState.Leaving || state == PersonState.Sentenced)
                return;
            // A booked or running exercise is aborted rather than finished, so a leaving person
            // earns nothing for it.
            if (isTraining)
                AbortExercise();
            ChangeState(PersonState.Leaving);
            StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>.Send(this, kicked);
            // Not interruptible, so nobody can redirect a leaving person; arriving and being
            // aborted both end in Kill.
            var taskDelegate = new TaskDelegate(new TaskDelegate.Settings
            {
                isInterruptable = t => false,
                onActivated = t => Kill(),
                onAborted = t => Kill()
            });
            taskDelegate.AddTask(this, new TaskGoto(new ZoneDestination(despawnRoomZoneName),
                DataTables.instance.balanceData.Characters.Movement.EnteringRoom, true));
            rootTask.SetTask(this, taskDelegate);
        }

        public virtual void Quit()
        {
            LeaveRoom(false);
        }

        public virtual bool KickRequest()
        {
            // Same guard as LeaveRoom, but the caller learns whether the kick took effect.
            if (state == PersonState.Leaving || state == PersonState.Sentenced)
                return false;
            LeaveRoom(true);
            return true;
        }

        /// <summary>
        /// A queued person steps to its (new) place in the queue.
        /// </summary>
        public void MoveInQueue(string queueZoneName)
        {
            // Queue updates are ignored in any state but InQueue.
            if (state != PersonState.InQueue)
                return;
            SetTask(new TaskGoto(new ZoneDestination(queueZoneName),
                DataTables.instance.balanceData.Characters.Movement.MoveInQueue));
        }

        public bool MoveRequest(Destination destination)
        {
            // Walks only when CanSetTask allows it; the walk then replaces the current task.
            if (!CanSetTask)
                return false;
            SetTask(new TaskGoto(destination, DataTables.instance.balanceData.Characters.Movement.IdleMove));
            return true;
        }

        public void Follow(int personId, MovementSettings movementSettings = null)
        {
            followingPersonId = personId;
            followMovementSettings = movementSettings;
        }

        /// <summary>
        /// The walk found no ground to walk on: the person is put into its lobby so it can go on.
        /// </summary>
        public void NoNavMeshCondition(Person person)
        {
            // Teleports the given person to the lobby zone of its own room.
            StaticEvent<TeleportCharacterEvent.Delegate, Person, Destination>.Send(
                person, new ZoneDestination(person.lobbyRoomZoneName, person.roomType));
        }

        public ICharacterActor GetActor()
        {
            return presenter?.GetCharacterActorBy(id);
        }

        #endregion

        #region Selection and quests

        public virtual bool SelectRequest() => isSelectable;

        public virtual void OnSelected() { }

        public virtual void OnDeselected() { }

        public virtual bool ClaimQuestRequest(bool forceClaim = false) => false;

        public virtual QuestStage? GetQuestStage() => null;

        #endregion

        #region State and tasks

        public void ChangeState(PersonState newState)
        {
            var oldState = data.state;
            // Setting the same state is a no-op: neither the hook nor the event runs.
            if (oldState == newState)
                return;
            data.state = newState;
            // The subclass hook runs before listeners hear of the change, so the hook can adjust
            // the person first.
            OnStateChanged(oldState, newState);
            StaticEvent<CharacterStateChangedEvent.Delegate, Person, PersonState, PersonState>.Send(this, oldState, newState);
        }

        public virtual void OnStateChanged(PersonState oldState, PersonState newState) { }

        public bool SetTask(Task newTask) => rootTask.SetTask(this, newTask);

        public void AddTask(Task newTask) => rootTask.AddTask(this, newTask);

        public void ResetTasks()
        {
            // The tree is emptied first, so the idle task is not set on top of what ran before.
            rootTask.SetTask(this, null);
            SetTask(new TaskIdle());
        }

        public T FindTask<T>(bool recursive = true) where T : Task => rootTask.FindTask<T>(recursive);

        /// <summary>
        /// Runs the head task; when the tree runs empty the person idles again.
        /// </summary>
        public void UpdateTask(float dt)
        {
            // After the update the tree may have run empty, e.g. when an exercise or a walk has
            // finished.
            if (rootTask.HasChildren)
                rootTask.Update(dt);
            // Only Idle and ExerciseComplete people refill with idling; in other states, such as
            // Entering, InQueue or Leaving, an empty tree stays empty until something sets a task.
            if (!rootTask.HasChildren && (state == PersonState.Idle || state == PersonState.ExerciseComplete))
                SetTask(new TaskIdle());
        }

        #endregion

        #region Exercise

        /// <summary>
        /// The tier is ignored here; subclasses may restrict by it.
        /// </summary>
        public virtual bool CanUseEquipment(Equipment equipment, int tier) => equipment != null && equipment.isUsable;

        public virtual bool CanUseEquipment(Equipment equipment) => equipment != null && equipment.isUsable;

        /// <summary>
        /// Books the equipment and starts the exercise task: walk there, then train for the
        /// exercise's duration (or customDuration) on the game clock.
        /// </summary>
        public virtual bool TryToUseEquipment(Equipment equipment, Exercise exercise, ExerciseInitiator initiator,
            TimeSpan? customDuration = null, MovementSettings customMovementSettings = null)
        {
            // Refused silently when the person cannot take a task; the refusal event goes out only
            // when the equipment cannot serve this exercise or person, or is not Idle.
            if (equipment == null || exercise == null || !CanSetTask)
                return false;
            if (!equipment.CanDoExercise(exercise) || !CanUseEquipment(equipment, exercise.tier) ||
                equipment.state != EquipmentState.Idle)
            {
                StaticEvent<CharacterRefusedExerciseEvent.Delegate, Person, Equipment, Exercise>.Send(this, equipment, exercise);
                return false;
            }
            if (state == PersonState.ExerciseComplete)
                ChangeState(PersonState.Idle);
            // Nothing here books the equipment; that is left to the exercise task, and the result
            // is whether the tree took the task.
            return SetTask(new TaskExercise(this, equipment, exercise, initiator, DateTime, customDuration, customMovementSettings));
        }

        public void SchedulePendingExercise(Equipment equipment, Exercise exercise, ExerciseInitiator initiator, TimeSpan duration)
        {
            // If the equipment cannot take a booking, nothing changes and no event is sent.
            if (!equipment.SchedulePendingExercise())
                return;
            workoutEquipment = equipment;
            data.workoutEquipmentId = equipment.id;
            data.workoutExercise = exercise;
            data.exerciseInitiator = initiator;
            data.exerciseTotalTime = (float)duration.TotalSeconds;
            // MaxValue means no end yet: StartExercise sets the real one, and TimeLeft, skipping
            // and the offline check all treat MaxValue as open-ended.
            data.exerciseEndTime = System.DateTime.MaxValue;
            ChangeState(PersonState.WorkoutPending);
            StaticEvent<CharacterSchedulePendingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, TimeSpan>
                .Send(this, equipment, exercise, initiator, duration);
        }

        public void StartExercise(TimeSpan duration, ExerciseFlags flags = ExerciseFlags.None)
        {
            var equipment = workoutEquipment;
            // Starting needs a booking in WorkoutPending; calling it twice, or without
            // SchedulePendingExercise, does nothing.
            if (equipment == null || state != PersonState.WorkoutPending)
                return;
            data.exerciseTotalTime = (float)duration.TotalSeconds;
            // TimeSpan.MaxValue keeps the exercise open-ended; otherwise a 90 s exercise started
            // at game time 12:00:00 ends at 12:01:30.
            data.exerciseEndTime = duration == TimeSpan.MaxValue ? System.DateTime.MaxValue : Now + duration;
            equipment.StartPendingExercise(this, 1f, data.workoutExercise);
            ChangeState(PersonState.Workout);
            CharacterStartExerciseEvent.Send(this, equipment, data.workoutExercise, data.exerciseInitiator, duration, flags, 1f);
        }

        public bool SwitchExercise(Exercise newExercise, TimeSpan newDuration)
        {
            // Works while pending or running, and only if the equipment accepts the new exercise;
            // otherwise nothing changes.
            if (!isTraining || workoutEquipment == null || !workoutEquipment.SwitchExercise(newExercise, 1f))
                return false;
            data.workoutExercise = newExercise;
            // While pending only the planned duration changes, since no end is set yet; while
            // running the end is reset from now.
            if (state == PersonState.WorkoutPending)
            {
                data.exerciseTotalTime = (float)newDuration.TotalSeconds;
                StaticEvent<CharacterSwitchPendingExerciseEvent.Delegate, Person, Exercise, TimeSpan>.Send(this, newExercise, newDuration);
            }
            else
            {
                ChangeExerciseDuration(newDuration);
                StaticEvent<CharacterSwitchExerciseEvent.Delegate, Person, Exercise, float>.Send(this, newExercise, 1f);
            }
            return true;
        }

        public void ChangeExerciseDuration(TimeSpan newDuration)
        {
            // The new duration counts from now, not from the start: a 60 s exercise changed to 100
            // s after 30 s ends 100 s from now, 130 s in all. A pending exercise only stores the
            // total.
            data.exerciseTotalTime = (float)newDuration.TotalSeconds;
            if (state == PersonState.Workout)
                data.exerciseEndTime = newDuration == TimeSpan.MaxValue ? System.DateTime.MaxValue : Now + newDuration;
        }

        public void CancelPendingExercise()
        {
            // Only a booking that has not started can be cancelled; a running exercise is ended or
            // aborted instead.
            if (state != PersonState.WorkoutPending)
                return;
            var equipment = workoutEquipment;
            equipment?.CancelPendingExercise();
            ClearWorkout();
            ChangeState(PersonState.Idle);
            StaticEvent<CharacterCancelPendingExerciseEvent.Delegate, Person, Equipment>.Send(this, equipment);
        }

        /// <summary>
        /// Called just before the exercise is finished; false keeps the person training.
        /// </summary>
        public virtual bool AboutToEndExercise(ExerciseFlags flags) => true;

        /// <summary>
        /// Ends the running exercise: quests hear of it first (CharacterFinishingExerciseEvent),
        /// the equipment is freed and the person is ExerciseComplete.
        /// </summary>
        public bool TryToEndExercise(out Exercise endedExercise, ExerciseFlags flags)
        {
            endedExercise = null;
            // A subclass veto through AboutToEndExercise keeps the person in Workout, and the
            // caller gets false.
            if (state != PersonState.Workout || !AboutToEndExercise(flags))
                return false;
            var equipment = workoutEquipment;
            endedExercise = data.workoutExercise;
            var initiator = data.exerciseInitiator;
            StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>
                .Send(this, equipment, endedExercise, initiator, flags);
            equipment?.EndExercise();
            // MinValue marks the end as passed; the person is ExerciseComplete before the ended
            // event goes out.
            data.exerciseEndTime = System.DateTime.MinValue;
            ChangeState(PersonState.ExerciseComplete);
            StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>
                .Send(this, equipment, endedExercise, initiator, flags);
            // The booking is cleared only after the ended event, so its listeners can still read
            // workoutEquipment and workoutEquipmentId; the exercise and initiator stay in data.
            data.workoutEquipmentId = EquipmentData.InvalidId;
            workoutEquipment = null;
            SaveRequested?.Dispatch(SaveType.OnThisFrame);
            return true;
        }

        /// <summary>
        /// Animated skip: the running exercise ends two seconds from now on the game clock (or
        /// sooner, as planned) and the presentation plays it faster meanwhile.
        /// </summary>
        public void SpeedUpExercise(float speed)
        {
            if (state != PersonState.Workout)
                return;
            // Only brings the end closer: with 40 s left it moves to now plus 2 s, with 1 s left
            // it stays.
            var end = Now + TimeSpan.FromSeconds(2);
            if (data.exerciseEndTime > end)
                data.exerciseEndTime = end;
            ExerciseSpeededUp?.Dispatch(this, workoutEquipment);
        }

        /// <summary>
        /// Finishes the running exercise at once.
        /// </summary>
        public virtual void DoSkipExercise()
        {
            if (state == PersonState.Workout)
            {
                // The end is set to now first, so listeners of CharacterFinishingExerciseEvent see
                // it as reached.
                data.exerciseEndTime = Now;
                TryToEndExercise(out _, ExerciseFlags.Skipped);
                // The emptied tree lets UpdateTask start idling the now ExerciseComplete person.
                rootTask.SetTask(this, null);
            }
        }

        /// <summary>
        /// Drops the booked or running exercise without finishing it: nothing is counted and no
        /// exercise event is sent (quests listen to those).
        /// </summary>
        protected void AbortExercise()
        {
            // The equipment is released while the reference is still held; ClearWorkout drops it.
            workoutEquipment?.AbortExercise();
            ClearWorkout();
        }

        private void ClearWorkout()
        {
            // Only the booking link and end time are cleared; exercise, initiator and total time
            // stay in data, and the state is left to the caller.
            workoutEquipment = null;
            data.workoutEquipmentId = EquipmentData.InvalidId;
            data.exerciseEndTime = System.DateTime.MinValue;
        }

        /// <summary>
        /// Puts the person on equipment for an exercise that began earlier (while the game was
        /// closed) and ends at endTime on the game clock; it goes on live from here.
        /// </summary>
        protected bool ResumeExercise(Equipment equipment, Exercise exercise, ExerciseInitiator initiator,
            DateTime endTime, ExerciseFlags flags)
        {
            // Refuses when the person already has a booking or the equipment cannot take one.
            if (isTraining || !equipment.SchedulePendingExercise())
                return false;
            workoutEquipment = equipment;
            data.workoutEquipmentId = equipment.id;
            data.workoutExercise = exercise;
            data.exerciseInitiator = initiator;
            // The total is the exercise's full duration while the end is the given time, so
            // TimeLeft may be shorter: a 300 s exercise may resume with 120 s left.
            data.exerciseTotalTime = (float)exercise.duration.TotalSeconds;
            data.exerciseEndTime = endTime;
            equipment.StartPendingExercise(this, 1f, exercise);
            ChangeState(PersonState.Workout);
            SetTask(new TaskExercise(this, equipment, DateTime));
            // The duration in the event is what remains on the game clock, not the full exercise.
            CharacterStartExerciseEvent.Send(this, equipment, exercise, initiator, endTime - Now, flags, 1f);
            return true;
        }

        /// <summary>
        /// Rebinds the booked equipment after a load.
        /// </summary>
        protected void RestoreWorkoutEquipment(Equipment equipment)
        {
            // Only the object is rebound; data, state and the equipment's own booking stay as
            // loaded.
            workoutEquipment = equipment;
        }

        #endregion

        public override string ToString() => $"{GetType().Name} {id} '{name}' [{state}]";

        /// <summary>
        /// Holds the person's top-level tasks.
        /// </summary>
        protected sealed class TaskRoot : Task
        {
            /// <summary>
            /// Indexes the first child, so callers check HasChildren first, as the task property
            /// does.
            /// </summary>
            public Task Head => children[0];
        }
    }
}

/*
 * Runs a person's behaviour as a tree of tasks. Each task either runs its own logic or hands off
 * to a queue of child tasks, of which only the first is started and updated. Update is the main
 * loop: it ticks the head child and, when that child finishes, lets queued siblings drop
 * themselves, asks the parent whether to go on, and then starts the next child or restarts the
 * parent. TaskDelegate builds a task from callbacks, TaskExercise walks a person to equipment and
 * runs a timed exercise, TaskGoto sends movement requests and retries them, and TaskIdle picks
 * random idle actions or follows another person. A task needs a person and a successful Start
 * before Update; Abort and SetTask end the current work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Tasks
{
    /// <summary>
    /// Base of every task; a task without children runs its own On* hooks, while a task with
    /// children forwards Start, Update, Activate and Deactivate to the first child only.
    /// </summary>
    public abstract class Task
    {
        /// <summary>
        /// Initial capacity of the child list, which is created only when the first child is
        /// adopted.
        /// </summary>
        private static readonly int childsCapacity = 8;

        public enum UpdateResult
        {
            Running = 0,

            Complete = 1,

            Canceled = 2
        }

        /// <summary>
        /// True between Activate and Deactivate of a leaf; Deactivate checks it so OnDeactivated
        /// fires at most once per activation.
        /// </summary>
        private bool _active;

        /// <summary>
        /// Set when a leaf is aborted and cleared by Activate; while set, Update reports Canceled
        /// without calling OnUpdate.
        /// </summary>
        private bool _aborted;

        /// <summary>
        /// Index 0 is the running child; later entries wait and have not been started yet. Null
        /// until a child is first adopted.
        /// </summary>
        protected List<Task> children;

        public Person Person { get; private set; }

        /// <summary>
        /// Reports the flag of the leaf that is actually running, by asking the first child
        /// recursively.
        /// </summary>
        public bool Interruptable
        {
            get
            {
                if (!HasChildren)
                    return isInterruptable;
                return children[0].Interruptable;
            }
        }

        public bool HasChildren => children != null && children.Count > 0;

        public bool Active => _active;

        protected virtual bool isInterruptable => false;

        /// <summary>
        /// Returns without visiting children when the person is already set on this task.
        /// </summary>
        public void AssignPerson(Person person)
        {
            if (Person != person)
            {
                Person = person;
                if (HasChildren)
                    foreach (Task child in children)
                        child.AssignPerson(person);
            }
        }

        /// <summary>
        /// Drops all current work and starts newTask as the only child. The running child is
        /// aborted, but waiting children were never started, so they are simply cleared; a leaf is
        /// deactivated instead.
        /// </summary>
        public bool SetTask(Person person, Task newTask)
        {
            if (HasChildren)
            {
                children[0].Abort();
                children.Clear();
            }
            else
                Deactivate();

            if (newTask != null)
            {
                newTask.AssignPerson(person);
                // The new task is adopted only if its Start succeeds; otherwise it is discarded
                // and this task stays without children.
                if (newTask.Start())
                {
                    if (HasChildren)
                        children[children.Count - 1] = newTask;
                    else
                    {
                        if (children == null)
                            children = new(childsCapacity);
                        children.Add(newTask);
                    }
                }
            }

            // True only when newTask started and was adopted. With a null newTask this just clears
            // the work and returns false, and this task is not reactivated.
            return HasChildren;
        }

        /// <summary>
        /// Queues newTask behind running children, where Update will start it later. If there are
        /// no children, this task's own work is suspended and newTask starts at once.
        /// </summary>
        public void AddTask(Person person, Task newTask)
        {
            if (newTask != null)
            {
                newTask.AssignPerson(person);

                if (HasChildren)
                    children.Add(newTask);
                else
                {
                    // Deactivation comes before Start, so if the new task refuses to start, this
                    // task is left deactivated with no children.
                    Deactivate();
                    if (newTask.Start())
                    {
                        if (children == null)
                            children = new(childsCapacity);
                        children.Add(newTask);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search that tests this task first and then the children in queue order,
        /// returning the first match. Non-recursive calls test only this task. Returns null when
        /// nothing matches.
        /// </summary>
        public T FindTask<T>(bool recursive)
            where T : Task
        {
            if (this is T t)
                return t;
            else if (recursive && children != null)
                foreach (Task child in children)
                {
                    T res = child.FindTask<T>(true);
                    if (res != null)
                        return res;
                }
            return default;
        }

        /// <summary>
        /// Every queued child gets the elapsed time, not only the running one, and the children are
        /// handled before this task's own hook.
        /// </summary>
        public void PostLoad(float timePassed)
        {
            if (HasChildren)
                foreach (Task child in children)
                    child.PostLoad(timePassed);
            OnPostLoad(timePassed);
        }

        /// <summary>
        /// Without children this ticks the task's own logic. With children it ticks the head and,
        /// once that head is no longer Running, advances the queue. The state of a child that is
        /// still Running is returned as it is.
        /// </summary>
        public UpdateResult Update(float dt)
        {
            if (HasChildren)
            {
                UpdateResult childState = children[0].Update(dt);
                if (childState != UpdateResult.Running)
                {
                    bool canceled = childState == UpdateResult.Canceled;
                    Task finishedChild = children[0], nextChild = finishedChild;
                    children.RemoveAt(0);
                    // Each waiting head is told which task finished before it; a head that answers
                    // false is dropped, and the next head is then told about the dropped one.
                    // Example: queue [A,B,C], A completes, B refuses, so B is removed; C accepts
                    // after being told about B and becomes the head.
                    while (HasChildren && !children[0].OnPreviousSiblingFinished(canceled, nextChild))
                    {
                        nextChild = this.children[0];
                        children.RemoveAt(0);
                    }
                    // A false from OnChildFinished cancels this task. Otherwise the new head is
                    // started, or, with the queue empty, Start reactivates this task's own logic.
                    // A failed start reports Canceled.
                    if (OnChildFinished(canceled, finishedChild))
                        if (HasChildren)
                            return children[0].Start() ? UpdateResult.Running : UpdateResult.Canceled;
                        else
                            return Start() ? UpdateResult.Running : UpdateResult.Canceled;
                    else
                        return UpdateResult.Canceled;
                }
                return childState;
            }
            else
                return _aborted ? UpdateResult.Canceled : OnUpdate(dt);
        }

        /// <summary>
        /// Forwards to the running child. On a leaf, OnStart may refuse, and only on success is the
        /// leaf activated.
        /// </summary>
        public bool Start()
        {
            if (HasChildren)
                return children[0].Start();
            else if (OnStart())
            {
                Activate();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Aborts the running child and clears the queue, or marks a leaf as aborted. OnAborted
        /// runs at this level as well, after the child's own abort.
        /// </summary>
        public void Abort()
        {
            if (HasChildren)
            {
                children[0].Abort();
                children.Clear();
            }
            else
            {
                Deactivate();
                _aborted = true;
            }
            OnAborted();
        }

        /// <summary>
        /// Only a leaf changes its flags; activating a leaf also clears a previous abort mark
        /// before OnActivated runs.
        /// </summary>
        protected void Activate()
        {
            if (HasChildren)
                children[0].Activate();
            else
            {
                _active = true;
                _aborted = false;
                OnActivated();
            }
        }

        /// <summary>
        /// Skips leaves that are not active, so OnDeactivated never fires twice in a row.
        /// </summary>
        protected void Deactivate()
        {
            if (HasChildren)
                children[0].Deactivate();
            else if (_active)
            {
                _active = false;
                OnDeactivated();
            }
        }

        protected virtual bool OnStart() => true;

        protected virtual void OnPostLoad(float timePassed)
        {
        }

        protected virtual UpdateResult OnUpdate(float dt) => UpdateResult.Running;

        protected virtual void OnAborted()
        {
        }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        /// <summary>
        /// Called when this task is the queue head and the task before it finished; returning false
        /// removes this task unstarted.
        /// </summary>
        protected virtual bool OnPreviousSiblingFinished(bool isCanceled, Task sibling) => true;

        /// <summary>
        /// Returning false makes the parent's Update report Canceled instead of moving to the next
        /// child or resuming itself.
        /// </summary>
        protected virtual bool OnChildFinished(bool isCanceled, Task child) => true;
    }

    /// <summary>
    /// Task whose hooks come from a Settings value. Each null callback keeps the default: starting
    /// succeeds, aborting does nothing, the task is not interruptable, and Update completes once
    /// the delay has run out.
    /// </summary>
    public class TaskDelegate : Task
    {
        public struct Settings
        {
            public Func<Task, bool> onStart;

            public Action<Task> onActivated;

            public Action<Task> onDeactivated;

            public Func<Task, float, UpdateResult> onUpdate;

            public Action<Task> onAborted;

            public Func<Task, bool, Task, bool> onPreviousSiblingFinished;

            public Func<Task, bool, Task, bool> onChildFinished;

            public Func<Task, bool> isInterruptable;

            /// <summary>
            /// Seconds to wait after each activation before onUpdate is consulted.
            /// </summary>
            public float updateDelay;
        }

        /// <summary>
        /// Countdown reloaded from settings on every activation.
        /// </summary>
        private float updateDelay;

        public Settings settings { get; private set; }

        public TaskDelegate(Settings settings)
        {
            this.settings = settings;
        }

        protected override bool isInterruptable => settings.isInterruptable != null && settings.isInterruptable(this);

        protected override bool OnStart() => settings.onStart == null || settings.onStart(this);

        /// <summary>
        /// Example: with a delay of 1 and dt of 0.4 the countdown goes 0.6, 0.2 and then -0.2. The
        /// first two calls return Running; the third reaches the callback in the same call.
        /// </summary>
        protected override UpdateResult OnUpdate(float dt)
        {
            if (updateDelay > 0f)
                updateDelay -= dt;
            if (updateDelay <= 0f)
                return settings.onUpdate == null ? UpdateResult.Complete : settings.onUpdate(this, dt);
            return UpdateResult.Running;
        }

        protected override void OnAborted()
        {
            settings.onAborted?.Invoke(this);
        }

        protected override void OnActivated()
        {
            updateDelay = settings.updateDelay;
            settings.onActivated?.Invoke(this);
        }

        protected override void OnDeactivated()
        {
            settings.onDeactivated?.Invoke(this);
        }

        protected override bool OnPreviousSiblingFinished(bool isCanceled, Task sibling) => settings.onPreviousSiblingFinished == null || settings.onPreviousSiblingFinished(this, isCanceled, sibling);

        protected override bool OnChildFinished(bool isCanceled, Task child) => settings.onChildFinished == null || settings.onChildFinished(this, isCanceled, child);
    }

    /// <summary>
    /// Exercise on one piece of equipment. From Idle it first schedules a pending exercise and
    /// walks there as a child TaskGoto. When that child finishes, it is reactivated and starts the
    /// exercise, then waits for the person's exercise end time.
    /// </summary>
    public class TaskExercise : Task
    {
        private readonly Equipment equipment;

        /// <summary>
        /// Duration used when scheduling or starting; TimeSpan.MaxValue stands for an exercise
        /// without an end.
        /// </summary>
        private TimeSpan initialDuration;

        private Exercise exercise;

        private readonly Data.Person.ExerciseInitiator initiator;

        private readonly IDateTime dateTime;

        private readonly MovementSettings customMovementSettings;

        /// <summary>
        /// Makes the ready-to-skip event fire at most once for this task.
        /// </summary>
        private bool isReadyToSkipInvoked;

        protected override bool isInterruptable => false;

        public Exercise Exercise => exercise;

        public TaskExercise(Person person, Equipment equipment, Exercise exercise,
            Data.Person.ExerciseInitiator initiator, IDateTime dateTime,
            TimeSpan? customDuration = default,
            MovementSettings customMovementSettings = default)
        {
            this.equipment = equipment;
            this.exercise = exercise;
            this.initiator = initiator;
            this.dateTime = dateTime;
            this.customMovementSettings = customMovementSettings;
            initialDuration = SetupInitialDuration(person, exercise, customDuration);
        }

        /// <summary>
        /// Rebuilds the task from a person already exercising: the remaining time is derived from
        /// the stored end time, and the initiator and custom movement settings are left unset.
        /// </summary>
        public TaskExercise(Person person, Equipment equipment, IDateTime dateTime)
        {
            this.dateTime = dateTime;
            this.equipment = equipment;
            // A MaxValue end time maps to an unlimited duration; otherwise the result is the time
            // left from now, which is negative once the end has passed.
            this.initialDuration = person.exerciseEndTime == DateTime.MaxValue ? TimeSpan.MaxValue : person.exerciseEndTime - dateTime.UtcNow;
            this.exercise = person.workoutExercise;
        }

        /// <summary>
        /// The person's exercise is changed only while pending or running. The stored duration is
        /// always replaced, so a later activation uses it.
        /// </summary>
        public void UpdateDuration(TimeSpan newDuration)
        {
            switch (Person.state)
            {
                case PersonState.WorkoutPending:
                case PersonState.Workout:
                    Person.ChangeExerciseDuration(newDuration);
                    break;
            }
            initialDuration = newDuration;
        }

        /// <summary>
        /// Returns false and changes nothing when the person rejects the new exercise. On success
        /// the task adopts the new exercise and duration.
        /// </summary>
        public bool SwitchExercise(Exercise newExercise, TimeSpan? customDuration = default)
        {
            // Read before the switch so the check below uses the state in which the switch was
            // requested.
            PersonState personState = Person.state;
            TimeSpan newDuration = SetupInitialDuration(Person, newExercise, customDuration);
            if (Person.SwitchExercise(newExercise, newDuration))
            {
                exercise = newExercise;
                initialDuration = newDuration;
                if (personState == PersonState.WorkoutPending)
                {
                    // While still walking to the equipment, the walk is replaced by a fresh
                    // TaskGoto to the same equipment, but only when a TaskGoto is found through
                    // the person.
                    TaskGoto taskGoto = Person.FindTask<TaskGoto>(true);
                    if (taskGoto != null)
                        SetTask(Person, new TaskGoto(new EquipmentDestination(equipment, -1, 0f), DataTables.instance.balanceData.Characters.Movement.MoveToEquipmentToWork, true));
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reached twice in the normal flow: first from Idle, where adding the TaskGoto child
        /// suspends this task. Then again when the base Update calls Start after that child
        /// finishes, where the WorkoutPending case starts the timer.
        /// </summary>
        protected override void OnActivated()
        {
            switch (Person.state)
            {
                case PersonState.Idle:
                    Person.SchedulePendingExercise(equipment, exercise, initiator, initialDuration);
                    // Falls back to the default move-to-equipment settings when no custom settings
                    // were given.
                    AddTask(Person, new TaskGoto(new EquipmentDestination(equipment, -1, 0f), customMovementSettings == null ? DataTables.instance.balanceData.Characters.Movement.MoveToEquipmentToWork : customMovementSettings, true));
                    break;
                case PersonState.WorkoutPending:
                    Person.StartExercise(initialDuration);
                    break;
            }
        }

        /// <summary>
        /// The remaining time is measured against the person's end time on every tick, not counted
        /// from dt.
        /// </summary>
        protected override UpdateResult OnUpdate(float dt)
        {
            TimeSpan time = Person.exerciseEndTime == DateTime.MaxValue ? TimeSpan.MaxValue : Person.exerciseEndTime - dateTime.UtcNow;
            if (!isReadyToSkipInvoked && (exercise.interruptType == Exercise.InterruptType.ForBucks || exercise.interruptType == Exercise.InterruptType.ForFree))
            {
                // Fires once the remaining seconds drop to the skip threshold, and only for
                // exercises that can be interrupted.
                if (time.TotalSeconds <= Person.SkipSettings.FreeSkipThreshold)
                {
                    EventSystem.StaticEvent<CharacterReadyToSkipExerciseEvent.Delegate, Person, Equipment, Exercise>.Send(Person, equipment, exercise);
                    isReadyToSkipInvoked = true;
                }
            }

            if (time.TotalSeconds <= 0)
            {
                // Ending is only attempted; the end time is re-read afterwards, and the task
                // completes only if it is still in the past, otherwise it keeps running.
                EndComplete(false);
                time = Person.exerciseEndTime == DateTime.MaxValue ? TimeSpan.MaxValue : Person.exerciseEndTime - dateTime.UtcNow;
                if (time.TotalSeconds <= 0)
                    return UpdateResult.Complete;
            }
            return UpdateResult.Running;
        }

        /// <summary>
        /// A running exercise is ended as skipped, while a pending one that has not started is
        /// cancelled; in other states nothing happens.
        /// </summary>
        protected override void OnAborted()
        {
            if (Person.state == PersonState.Workout)
                EndComplete(true);
            else if (Person.state == PersonState.WorkoutPending)
                Person.CancelPendingExercise();
        }

        /// <summary>
        /// Only the walk to the equipment is expected as a child. If that walk is cancelled while
        /// pending, the exercise is cancelled too, and returning false makes the parent's Update
        /// report Canceled.
        /// </summary>
        protected override bool OnChildFinished(bool isCanceled, Task child)
        {
            if (Person.state == PersonState.WorkoutPending && child is TaskGoto)
            {
                TaskGoto taskGoto = child as TaskGoto;
                if (isCanceled)
                {
                    Debug.LogWarningFormat($"Goto Task failed, canceling exercise too! Result: {taskGoto.Result}.");
                    Person.CancelPendingExercise();
                    return false;
                }
                return true;
            }
            Debug.LogWarningFormat($"Unexpected child finished event received or person's state is wrong: state: {Person.state}, isCanceled: {isCanceled}, child task: {child}.");
            return true;
        }

        /// <summary>
        /// Ends the exercise with the Skipped flag when skip is true, or with no flags otherwise.
        /// </summary>
        private void EndComplete(bool skip) => Person.TryToEndExercise(out _, skip ? ExerciseFlags.Skipped : 0);

        /// <summary>
        /// On player level 1 the duration is capped at 30 seconds and any custom duration is
        /// ignored. For example, a 45 s exercise gives 30 s and a 20 s one gives 20 s. On other
        /// levels the custom duration wins over the exercise default.
        /// </summary>
        private static TimeSpan SetupInitialDuration(Person person, Exercise exercise, TimeSpan? customDuration)
        {
            if (person.PlayerProfile.level == 1)
                return exercise.duration > TimeSpan.FromSeconds(30) ? TimeSpan.FromSeconds(30) : exercise.duration;
            return customDuration ?? exercise.duration;
        }
    }

    /// <summary>
    /// Moves the person to a destination through movement events and waits for the completion
    /// callback, retrying on failure. It passes itself as the movement settings, so the mode and
    /// retry count it reports are live values.
    /// </summary>
    public class TaskGoto : Task, IMovementSettingsInfo, IFormattable
    {
        private Destination destination;

        private readonly IMovementSettingsInfo movementSettingsInfo;

        private readonly bool noInterrupt;

        private MovementMode initialMovementMode;

        private MovementMode currentMovementMode;

        /// <summary>
        /// A negative value means unlimited retries, because NextTry only decrements positive
        /// counts.
        /// </summary>
        private int numRetriesLeft;

        /// <summary>
        /// Set when the destination changes during a move; the next Update resends the move with
        /// fresh retries, and completion callbacks are ignored until then.
        /// </summary>
        private bool needsUpdate;

        /// <summary>
        /// Set by the movement callback; together with Result it decides what Update returns.
        /// </summary>
        private bool complete;

        /// <summary>
        /// Seconds left before the next retry is sent.
        /// </summary>
        private float retryLeft;

        /// <summary>
        /// Seconds until a temporary movement mode falls back to the initial one; 0 means no
        /// fallback is pending.
        /// </summary>
        private float returnBackModeTimeLeft;

        public MovementResult Result { get; private set; }

        /// <summary>
        /// These members answer from the task's live state, so retries and mode changes are what
        /// the movement side reads.
        /// </summary>
        MovementMode IMovementSettingsInfo.mode => currentMovementMode;

        bool IMovementSettingsInfo.blendAnimations => movementSettingsInfo.blendAnimations;

        int IMovementSettingsInfo.priorityDelta => movementSettingsInfo.priorityDelta;

        int IMovementSettingsInfo.numRetries => numRetriesLeft;

        float IMovementSettingsInfo.retryDelay => movementSettingsInfo.retryDelay;

        public TaskGoto(Destination destination, IMovementSettingsInfo movementSettingsInfo, bool noInterrupt = false)
        {
            this.destination = destination;
            this.movementSettingsInfo = movementSettingsInfo;
            this.noInterrupt = noInterrupt;
            returnBackModeTimeLeft = 0f;
            Init();
        }

        /// <summary>
        /// Copies the settings into a new MovementSettings and overrides only the current mode. The
        /// initial mode stays the one from the settings, which a timed ChangeMovementMode later
        /// returns to.
        /// </summary>
        public TaskGoto(Destination destination, IMovementSettingsInfo movementSettingsInfo, MovementMode mode, bool noInterrupt = false)
        {
            this.destination = destination;
            this.movementSettingsInfo = new MovementSettings(movementSettingsInfo);
            this.noInterrupt = noInterrupt;
            returnBackModeTimeLeft = 0f;
            Init();
            currentMovementMode = mode;
        }

        /// <summary>
        /// Walks created with noInterrupt never allow interruption; walks to equipment defer to
        /// their child, and any other walk can be interrupted.
        /// </summary>
        protected override bool isInterruptable
        {
            get
            {
                if (noInterrupt)
                    return false;
                if (destination is EquipmentDestination)
                    return !HasChildren || children[0].Interruptable;
                else
                    return true;
            }
        }

        /// <summary>
        /// A stop is sent only while the movement has not reported a result, since a finished move
        /// needs no stop.
        /// </summary>
        protected override void OnAborted()
        {
            if (!this.complete)
                EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(Person);
        }

        /// <summary>
        /// The move is sent right away, so any pending resend flag is cleared.
        /// </summary>
        protected override void OnActivated()
        {
            Prepare();
            SendCharacter();
            needsUpdate = false;
        }

        /// <summary>
        /// After a resend, the result is read from the callback state. Failed, Stuck and NoNavMesh
        /// retry until the retries run out; Complete succeeds; Stopped and WrongDestination cancel.
        /// A running move only counts down a temporary mode change.
        /// </summary>
        protected override UpdateResult OnUpdate(float dt)
        {
            if (needsUpdate)
            {
                needsUpdate = false;
                this.complete = false;
                numRetriesLeft = movementSettingsInfo.numRetries;
                this.retryLeft = movementSettingsInfo.retryDelay;
                SendCharacter();
            }
            if (this.complete)
            {
                switch (Result)
                {
                    case MovementResult.Failed:
                    case MovementResult.Stuck:
                        // While a retry is waiting or has been sent, NextTry returns true and the
                        // task keeps running.
                        if (NextTry(dt))
                            break;
                        return UpdateResult.Canceled;
                    case MovementResult.Complete:
                        return UpdateResult.Complete;
                    case MovementResult.Stopped:
                        return UpdateResult.Canceled;
                    // Never stored, because OnMoveComplete filters it out.
                    case MovementResult.UpdatedDestination:
                        Debug.LogError($"Unexpected result!");
                        break;
                    case MovementResult.WrongDestination:
                        return UpdateResult.Canceled;
                    case MovementResult.NoNavMesh:
                        Person.NoNavMeshCondition(Person);
                        if (NextTry(dt))
                            break;
                        return UpdateResult.Canceled;
                }
            }
            else if (returnBackModeTimeLeft > 0f)
            {
                returnBackModeTimeLeft -= dt;
                if (returnBackModeTimeLeft <= 0f)
                    ChangeMovementMode(initialMovementMode, 0f);
            }

            return UpdateResult.Running;
        }

        /// <summary>
        /// An equal destination is ignored. While inactive the new destination is only stored for
        /// the next activation; while active a resend is flagged, and the Failed result is set
        /// until the new move reports.
        /// </summary>
        public void UpdateDestination(Destination destination)
        {
            if (this.destination == destination)
                return;
            this.destination = destination;
            if (!Active)
                return;
            needsUpdate = true;
            this.complete = false;
            Result = MovementResult.Failed;
        }

        /// <summary>
        /// Ignored when the mode is unchanged or the move has already finished. A returnBackTime of
        /// 0 makes the change last for the rest of the move; a positive time makes Update revert to
        /// the initial mode after that many seconds.
        /// </summary>
        public void ChangeMovementMode(MovementMode mode, float returnBackTime = 0f)
        {
            if (currentMovementMode == mode || this.complete)
                return;
            currentMovementMode = mode;
            returnBackModeTimeLeft = returnBackTime;
            EventSystem.StaticEvent<ChangeCharacterMovementModeEvent.Delegate, Person, MovementMode>.Send(Person, currentMovementMode);
        }

        string IFormattable.ToString(string format, IFormatProvider formatProvider)
        {
            IMovementSettingsInfo info = this;
            return $"Mode: {info.mode}, blend animations: {info.blendAnimations}," +
                $" priorityDelta: {info.priorityDelta}, numRetries: {info.numRetries}, retryDelay: {info.retryDelay}";
        }

        /// <summary>
        /// Callbacks are dropped while a resend is pending, so a result from the old destination
        /// cannot finish the task; UpdatedDestination is always dropped.
        /// </summary>
        private void OnMoveComplete(int personId, MovementResult result)
        {
            if (!needsUpdate && result != MovementResult.UpdatedDestination)
            {
                this.complete = true;
                Result = result;
            }
        }

        /// <summary>
        /// Run once from the constructors; unlike Prepare, it also sets both movement modes.
        /// </summary>
        private void Init()
        {
            this.complete = false;
            Result = MovementResult.Failed;
            numRetriesLeft = movementSettingsInfo.numRetries;
            this.retryLeft = movementSettingsInfo.retryDelay;
            currentMovementMode = initialMovementMode = movementSettingsInfo.mode;
        }

        /// <summary>
        /// Resets the result state and retry budget before each fresh send.
        /// </summary>
        private void Prepare()
        {
            this.complete = false;
            Result = MovementResult.Failed;
            numRetriesLeft = movementSettingsInfo.numRetries;
            this.retryLeft = movementSettingsInfo.retryDelay;
        }

        private void SendCharacter()
        {
            // The task itself is passed as the settings, together with its completion callback.
            EventSystem.StaticEvent<MoveCharacterEvent.Delegate, Person, Destination, IMovementSettingsInfo, Action<int, MovementResult>>.Send(Person, destination, this, OnMoveComplete);
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void DebugLog(string function, string format, params object[] args)
        {
        }

        /// <summary>
        /// Example: with 2 retries and a 1 s delay, a failure waits 1 s and resends with 1 left,
        /// fails and waits again, resends with 0 left, and a third failure returns false. The wait
        /// runs because complete stays true with a failed Result, so every Update calls this again.
        /// </summary>
        private bool NextTry(float dt)
        {
            if (numRetriesLeft != 0)
            {
                if (retryLeft <= 0f)
                {
                    // Prepare resets the retry count from the settings, so the decremented count
                    // is kept aside and restored after it.
                    int retries = numRetriesLeft;
                    if (retries > 0)
                        retries--;
                    Prepare();
                    numRetriesLeft = retries;
                    SendCharacter();
                }
                else
                    retryLeft -= dt;
                return true;
            }
            // When out of retries, any queued children are dropped too.
            children?.Clear();
            return false;
        }
    }

    /// <summary>
    /// Default behaviour for an unoccupied person: it follows a target when one is set, and
    /// otherwise, after standing unselected long enough, picks an interaction, a greeting or a walk
    /// at random.
    /// </summary>
    public class TaskIdle : Task
    {
        private enum IdleSelector
        {
            Interaction,

            Greeting,

            Walk,

            MAX
        }

        /// <summary>
        /// Chances per second indexed by IdleSelector, used when the person can do the full idle
        /// routine.
        /// </summary>
        private readonly float[] probabilitiesFullIdle = new float[(int)IdleSelector.MAX];

        /// <summary>
        /// Single slot for Interaction, so a person limited to simple idle can only start
        /// interactions.
        /// </summary>
        private readonly float[] probabilitiesSimpleIdle = new float[1];

        private float timeIdleNoSelect;

        private float timeIdleSelected;

        private BalanceData.CharactersBalance.IdleSettingsBalance idleSettings;

        protected override bool isInterruptable => true;

        /// <summary>
        /// Chances and initial timers are reloaded on every activation, including each resume after
        /// a child task finishes.
        /// </summary>
        protected override void OnActivated()
        {
            idleSettings = Person.idleSettings;
            probabilitiesFullIdle[(int)IdleSelector.Interaction] = idleSettings.idleInteractionChancePerSecond;
            probabilitiesFullIdle[(int)IdleSelector.Greeting] = idleSettings.idleGreetingEmoteChancePerSecond;
            probabilitiesFullIdle[(int)IdleSelector.Walk] = idleSettings.idleWalkChancePerSecond;
            probabilitiesSimpleIdle[(int)IdleSelector.Interaction] = idleSettings.idleInteractionChanceInQueuePerSecond;
            this.timeIdleNoSelect = idleSettings.timeIdleUnselectedInitial;
            this.timeIdleSelected = idleSettings.timeIdleSelectedInitial;
            Person.idleType = Person.IdleType.Idle;
        }

        protected override void OnDeactivated()
        {
            timeIdleNoSelect = 0f;
            timeIdleSelected = 0f;
        }

        protected override UpdateResult OnUpdate(float dt)
        {
            Person person = Person;
            // The timers run only while idle routines are allowed and the person follows nobody.
            // The selected person counts selected time; any other counts unselected time;
            // otherwise both reset.
            if (person.CanPerformIdleRoutines && person.followingPersonId == PersonData.InvalidId)
            {
                if (person.PersonManager.selectedCharacterId == person.id)
                {
                    timeIdleNoSelect = 0f;
                    timeIdleSelected += dt;
                }
                else
                {
                    timeIdleNoSelect += dt;
                    timeIdleSelected = 0f;
                }
            }
            else
            {
                timeIdleNoSelect = 0f;
                timeIdleSelected = 0f;
            }

            if (person.idleType == Person.IdleType.Idle)
            {
                // While following a person who exists, this takes the place of random idle
                // actions, and the method returns before them.
                if (person.followingPersonId != PersonData.InvalidId)
                {
                    Person followingPerson = person.PersonManager.GetPerson(person.followingPersonId);
                    if (followingPerson != null)
                    {
                        // A walk starts only when the gap reaches the follow threshold. The walk
                        // stops at 0.75 of that distance, which leaves a margin before the next
                        // walk is triggered.
                        if (person.CanSetTask && RoomCoordinates.Distance(followingPerson.position, person.position) >= DataTables.instance.balanceData.Characters.Movement.followDistanceThreshold)
                        {
                            MovementSettings settings = person.followMovementSettings ?? DataTables.instance.balanceData.Characters.Movement.IdleDefaultFollow;
                            person.idleType = Person.IdleType.IdleWalking;
                            AddTask(person, new TaskGoto(new PersonDestination(followingPerson, DataTables.instance.balanceData.Characters.Movement.followDistanceThreshold * 0.75f), settings));
                            // A non-negative retry count ends the follow after this walk; a
                            // negative one keeps the follow target set.
                            if (settings.numRetries >= 0)
                                person.Follow(PersonData.InvalidId);
                        }
                        return UpdateResult.Running;
                    }
                    else
                        person.Follow(PersonData.InvalidId); // stop following a missing person
                }


                // Random actions are considered only after enough unselected time. Each tick then
                // gives the selector a chance scaled by dt.
                if (timeIdleNoSelect >= idleSettings.timeIdleUnselectedToDoSomething)
                {
                    int selector = person.CanPerformFullIdle ? MathHelpers.RandomSelector.SelectFromArray(probabilitiesFullIdle, dt) : MathHelpers.RandomSelector.SelectFromArray(probabilitiesSimpleIdle, dt);
                    // An index that matches none of these cases does nothing on this tick.
                    switch ((IdleSelector)selector)
                    {
                        case IdleSelector.Interaction:
                            DoInteraction();
                            break;
                        case IdleSelector.Greeting:
                            DoGreeting(person);
                            break;
                        case IdleSelector.Walk:
                            DoWalk(person);
                            break;
                    }
                }
            }

            return UpdateResult.Running;
        }

        private void DoInteraction()
        {
            // Candidates are other idle persons who are queued or free to take a task and with
            // whom an interaction is possible.
            Person[] interactionCandidates = Person.PersonManager.persons.Values.Where(p =>
                p != Person && p.idleType == Person.IdleType.Idle &&
                (p.state == PersonState.InQueue || p.CanSetTask) &&
                 TaskInteraction.IsInteractionPossible(Person, p)
                ).ToArray();
            int interactionCandidatesCount = interactionCandidates.Length;
            if (interactionCandidatesCount > 0)
            {
                // The integer Range excludes its upper bound, so the index always falls within the
                // array.
                Person other = interactionCandidatesCount == 1 ? interactionCandidates.First() : interactionCandidates.ElementAt(UnityEngine.Random.Range(0, interactionCandidatesCount));
                // The lower bound is raised to at least float epsilon, so the interaction time is
                // always positive.
                AddTask(Person, new TaskInteraction(other, AnimationSocial.Random,
                    UnityEngine.Random.Range(Math.Max(UnityEngine.Mathf.Epsilon, idleSettings.idleInteractionMinTime), idleSettings.idleInteractionMaxTime)));
                timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething - idleSettings.timeIdleUnselectedToDoNextAction;
            }
        }

        private void DoGreeting(Person person)
        {
            EventSystem.StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(person, AnimationSocial.WavingHands, 1, true, null);
            // Puts the unselected timer just below the trigger. Example: with a trigger of 10 s
            // and a next-action time of 3 s, the timer becomes 7 and another action is considered
            // after 3 more seconds.
            timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething - idleSettings.timeIdleUnselectedToDoNextAction;
        }

        private void DoWalk(Person person)
        {
            person.idleType = Person.IdleType.IdleWalking;
            var idleZoneName = person.idleZoneName;
            // An empty zone name sends the person anywhere in the whole room.
            AddTask(person, new TaskGoto(new ZoneDestination(idleZoneName == string.Empty ? RoomZone.wholeRoom : idleZoneName), DataTables.instance.balanceData.Characters.Movement.IdleMove));
            timeIdleNoSelect = idleSettings.timeIdleUnselectedToDoSomething - idleSettings.timeIdleUnselectedToDoNextAction;
        }
    }
}

/*
 * Runs a juicer visitor that walks in, sits at equipment in its room and drinks, tied to a juice
 * quest it finds or creates from its saved quest data. The quest is attached when the juicer
 * enters the room or on load, unless it is still queued. Reaching Idle starts the search for
 * equipment. When the drink exercise would end, the juicer switches to the quest's drink-complete
 * exercise instead. Reaching ExerciseComplete makes it leave. A kick before the drink starts drops
 * the quest and skips the exercise, and claiming a completed quest also skips the exercise and
 * saves at once.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;
using System;
using System.Linq;

namespace GalraLio.MyGym.Logic.Persons
{
    public class PersonJuicer : Person, IPersonJuicerInfo
    {
        /// <summary>
        /// Zone names returned by the zone overrides below; the idle zone is the whole room, not a
        /// dedicated zone.
        /// </summary>
        static readonly string juicerSpawnRoomZoneName = "juicer_spawn";
        static readonly string juicerDespawnRoomZoneName = "juicer_despawn";
        static readonly string juicerLobbyRoomZoneName = "juicer_lobby";
        static readonly string juicerIdleZoneName = RoomZone.wholeRoom;

        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }
        [Inject]
        public LogicQuests LogicQuests { get; set; }
        [Inject]
        public IAnalytics Analytics { get; set; }

        /// <summary>
        /// Both constructors take PersonJuicerData, so this cast of the base data holds for every
        /// juicer built here.
        /// </summary>
        protected new PersonJuicerData data => (PersonJuicerData)base.data;

        /// <summary>
        /// Juicers never run the generic idle routines; their idle state is used only to look for
        /// equipment.
        /// </summary>
        public override bool CanPerformIdleRoutines => false;

        public override string spawnRoomZoneName => juicerSpawnRoomZoneName;
        public override string despawnRoomZoneName => juicerDespawnRoomZoneName;
        public override string lobbyRoomZoneName => juicerLobbyRoomZoneName;
        public override string idleZoneName => juicerIdleZoneName;
        public JuiceQuestData juiceQuestData => data.juiceQuestData;

        /// <summary>
        /// True only while working out with a quest attached and the current exercise is either the
        /// quest's drink or drink-complete exercise; KickRequest refuses a kick once this is true.
        /// </summary>
        public bool drinkStarted => state == PersonState.Workout && juiceQuest != null && (workoutExercise.id == juiceQuest.ExerciseId ||
                    workoutExercise.id == juiceQuest.ExerciseCompleteId);

        /// <summary>
        /// Stays null until SetupJuiceQuest links it, and is cleared again by RemoveQuest.
        /// </summary>
        public JuiceQuestLogic juiceQuest { get; protected set; }

        public PersonJuicer(PersonJuicerData personJuicerData) : base(personJuicerData)
        {
            juiceQuest = null;
        }

        public PersonJuicer(PersonJuicerData personJuicerData, Person convertFrom) : base(personJuicerData, convertFrom)
        {
            juiceQuest = null;
        }

        /// <summary>
        /// Converts seconds to a TimeSpan (for example, 2.5 becomes 2.5 s) and swaps the running
        /// exercise. It returns false and changes nothing unless the juicer is in Workout with a
        /// TaskExercise running.
        /// </summary>
        public bool Drink(Data.Exercise exercise, float drinkSeconds)
        {
            TimeSpan duration = TimeSpan.FromSeconds(drinkSeconds);

            if (state == PersonState.Workout)
            {
                var task = FindTask<TaskExercise>();
                if (task != null)
                {
                    task.SwitchExercise(exercise, duration);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears both the live link and the saved quest data, so a later SetupJuiceQuest has
        /// nothing to rebuild from. KickRequest calls juiceQuest.Remove() before this.
        /// </summary>
        public void RemoveQuest()
        {
            juiceQuest = null;
            data.juiceQuestData = null;
        }

        /// <summary>
        /// Matches the exact runtime type, so data of any subclass of PersonJuicerData yields null
        /// here; the strict flag is not used.
        /// </summary>
        public static Person Instantiate(PersonData personData, bool strict)
        {
            return (personData.GetType() == typeof(PersonJuicerData)) 
                ? new PersonJuicer(personData as PersonJuicerData)
                : null;
        }

        /// <summary>
        /// The idle task is set before the base creation logic runs.
        /// </summary>
        public override void OnPostCreate(EntranceMode entranceMode)
        {
            SetTask(new TaskIdle());
            base.OnPostCreate(entranceMode);
        }

        /// <summary>
        /// A queued juicer gets its quest only on entering the room, through EnterRoom, so the
        /// setup is skipped while it is InQueue. As for any person, a saved exercise goes on and
        /// a walk in cut short counts as entered.
        /// </summary>
        public override void OnLoaded()
        {
            if (state != PersonState.InQueue)
            {
                SetupJuiceQuest();
            }
            base.OnLoaded();
        }

        /// <summary>
        /// Queuing replaces the base behaviour: the state becomes InQueue and the juicer runs to
        /// the given queue zone with the queue movement settings.
        /// </summary>
        protected override void EnterRoomQueue(string roomNameQueueZone, bool run)
        {
            ChangeState(PersonState.InQueue);
            SetTask(new TaskGoto(new ZoneDestination(roomNameQueueZone), DataTables.instance.balanceData.Characters.Movement.MoveInQueue, View.Actors.Settings.MovementMode.Running));
        }

        /// <summary>
        /// The passed entrance mode and movement settings are ignored; entry is always immediate,
        /// and the quest is linked right after it.
        /// </summary>
        public override void EnterRoom(EntranceMode? entranceMode = null, MovementSettings movementSettings = null)
        {
            base.EnterRoom(EntranceMode.ImmediateEntrance);
            SetupJuiceQuest();
        }

        /// <summary>
        /// A click during spawning only speeds the walk up for a while and still returns false.
        /// Selection is allowed only in Workout or ExerciseComplete.
        /// </summary>
        public override bool SelectRequest()
        {
            if (state == PersonState.Spawning)
            {
                var taskGoto = FindTask<TaskGoto>();
                if (taskGoto != null)
                {
                    taskGoto.ChangeMovementMode(View.Actors.Settings.MovementMode.Running_JuicerSpeedUp, DataTables.instance.balanceData.Characters.Movement.temporarySpeedUpDuration);
                }
            }

            return state == PersonState.Workout || state == PersonState.ExerciseComplete;
        }

        public override void OnSelected()
        {
            base.OnSelected();

            // Selecting the juicer marks its quest as seen, if one is attached.
            juiceQuest?.WasSeen();
        }

        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);

            // After a load, an idle juicer searches for equipment again, and one that had already
            // finished leaves.
            if (state == PersonState.Idle)
            {
                TryToSitOnStool();
            }
            else if (state == PersonState.ExerciseComplete)
            {
                Quit();
            }
        }

        /// <summary>
        /// Returns true to let the exercise end. It returns false only when in Workout with a
        /// quest, the current exercise is the quest's drink exercise, and the switch to the
        /// drink-complete exercise succeeds. Because of short-circuiting, the switch is tried only
        /// after the first three checks pass. If the current exercise is already the drink-complete
        /// one, this returns true and the exercise ends.
        /// </summary>
        public override bool AboutToEndExercise(ExerciseFlags flags)
        {
            return (data.state != PersonState.Workout ||
                    juiceQuest == null ||
                    data.workoutExercise.id != juiceQuest.ExerciseId ||
                    !SwitchToDrinkCompleteExercise());
        }

        public override void Quit()
        {
            // Leaving is deferred through a zero-delay invoke, so it runs outside the caller,
            // which can be OnStateChanged itself.
            Coroutiner.DelayedInvoke(() => LeaveRoom(false), 0f);
        }

        /// <summary>
        /// A kick succeeds only while working out before the drink starts. It removes the quest
        /// from the quest logic and from this juicer, skips the exercise and reports the player's
        /// level to analytics.
        /// </summary>
        public override bool KickRequest()
        {
            if (state == PersonState.Workout && !drinkStarted)
            {
                juiceQuest?.Remove();
                RemoveQuest();
                DoSkipExercise();
                Analytics.GameEvent("Kick Juicer", new GameEventParam("Level", PlayerProfile.level));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the level requirement matters; the tier is ignored.
        /// </summary>
        public override bool CanUseEquipment(Logic.Estate.Equipment equipment, int tier)
        {
            return equipment.meetsLevelRequirement;
        }

        public override bool CanUseEquipment(Logic.Estate.Equipment equipment)
        {
            return equipment.meetsLevelRequirement;
        }

        public override Data.Quests.QuestStage? GetQuestStage()
        {
            // Returns null when no quest is attached.
            return (juiceQuest == null) ? (Data.Quests.QuestStage?)null : juiceQuest.QuestStage;
        }

        /// <summary>
        /// Succeeds only for a completed quest whose Claim succeeds; forceClaim is not used. A
        /// running exercise is then skipped, which during the drink exercise means switching to
        /// drink-complete. A save is requested for this frame.
        /// </summary>
        public override bool ClaimQuestRequest(bool forceClaim = false)
        {
            if (juiceQuest != null && juiceQuest.Completed)
            {
                if (juiceQuest.Claim())
                {
                    var taskExercise = FindTask<TaskExercise>();
                    if (taskExercise != null)
                    {
                        DoSkipExercise();
                    }

                    SaveRequested.Dispatch(Core.Saves.SaveType.OnThisFrame);

                    return true;
                }
            }

            return false;
        }

        public override void OnStateChanged(PersonState oldState, PersonState newState)
        {
            base.OnStateChanged(oldState, newState);

            // Idle triggers the equipment search and ExerciseComplete makes the juicer leave.
            // Every other new state deselects it, and every change requests a save.
            if (newState == PersonState.Idle)
            {
                TryToSitOnStool();
            }
            else if (newState == PersonState.ExerciseComplete)
            {
                Quit();
            }
            else
            {
                PersonManager.DeselectCharacterIfSelectedRequest(id);
            }

            SaveRequested.Dispatch(Core.Saves.SaveType.OnThisFrame);
        }

        public override void DoSkipExercise()
        {
            // While on the quest's drink exercise, skipping advances to the drink-complete
            // exercise. The base skip runs only if there is no such exercise or the switch fails.
            if (juiceQuest != null && data.workoutExercise.id == juiceQuest.ExerciseId &&
                SwitchToDrinkCompleteExercise())
            {
                return;
            }

            base.DoSkipExercise();
        }

        /// <summary>
        /// Takes the first usable, level-unlocked equipment in this juicer's room with its first
        /// exercise; without one the juicer leaves. The search is deferred a frame from the state
        /// change, and is dropped if the juicer is no longer idle by then (a load that counts a
        /// walk in as entered asks twice).
        /// </summary>
        void TryToSitOnStool()
        {
            Coroutiner.DelayedInvoke(() =>
            {
                // The state is checked again inside the deferred call, so a juicer that already
                // left Idle does nothing.
                if (state != PersonState.Idle)
                    return;
                // Picks the first equipment in the dictionary whose room matches this juicer's
                // room type and that is usable and level-unlocked, then uses the first exercise of
                // its estate type.
                var equipment = EquipmentManager.Equipments.Values.FirstOrDefault(x => x.roomName == roomType && x.isUsable && x.meetsLevelRequirement);
                if (equipment != null)
                {
                    PersonManager.UseEquipmentRequest(this, equipment, equipment.estateType.exercises[0], ExerciseInitiator.Auto);
                }
                else
                {
                    Debug.LogWarning("Logic warning: Juicer cannot find usable and free equipment upon reaching room. Will quit now!");
                    Quit();
                }
            }, 0f);
        }

        void SetupJuiceQuest()
        {
            // Runs only when no quest is linked yet and quest data exists; it does nothing if
            // LogicQuests or its juiceQuests is missing.
            if (juiceQuest == null && juiceQuestData != null)
            {
                if (LogicQuests?.juiceQuests != null)
                {
                    // Reuses a quest already registered under this juicerId, so loading or
                    // re-entering does not create a duplicate. Otherwise it builds one from the
                    // saved data.
                    juiceQuest = LogicQuests.juiceQuests.GetQuest(juiceQuestData.juicerId);

                    if (juiceQuest == null)
                    {
                        juiceQuest = LogicQuests.juiceQuests.NewQuest(juiceQuestData);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the drink-complete exercise in the exercises table and hands it to the running
        /// TaskExercise, returning whatever that switch returns. A missing quest, table entry or
        /// task logs an error and returns false.
        /// </summary>
        bool SwitchToDrinkCompleteExercise()
        {
            Data.Exercise exercise;
            if (juiceQuest != null && DataTables.instance.exercises.TryGetValue(juiceQuest.ExerciseCompleteId, out exercise))
            {
                var task = FindTask<TaskExercise>();
                if (task != null)
                {
                    return task.SwitchExercise(exercise);
                }
            }

            Debug.LogErrorFormat("Failed to switch to 'Drink complete exercise'. Not running TaskExercise task or juiceQuest is null, or required exercise in exercises table. Person id: {0}, Complete exercise id: {1}.",
                id, juiceQuest != null ? juiceQuest.ExerciseCompleteId : -1);

            return false;
        }
    }
}

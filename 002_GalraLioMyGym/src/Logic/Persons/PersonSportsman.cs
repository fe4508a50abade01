/*
 * Runs a sportsman who enters the lobby, waits idle and trains on equipment toward a sportsman
 * type. TryToUseEquipment records which sport exercise is running. When that exercise ends, a
 * different target type is applied to the data and appearance, and a flag is set. The next change
 * to ExerciseComplete sends the type-change and appearance events once and clears the flag. Tasks
 * may be set only in Spawning, Idle or ExerciseComplete, and each state change requests a save.
 */
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Rooms;
using System;
using Person = GalraLio.MyGym.Logic.Persons.Person;

namespace GalraLio.MyGym.Logic.Persons
{
    public class PersonSportsman : Person, IPersonSportsmanInfo
    {
        static readonly string sportsmanSpawnRoomZoneName = "sportsman_spawn";
        static readonly string sportsmanDespawnRoomZoneName = "sportsman_despawn";
        static readonly string sportsmanLobbyRoomZoneName = "sportsman_lobby";
        static readonly string sportsmanIdleZoneName = "sportsman_idle";

        /// <summary>
        /// Set in AboutToEndExercise and cleared when ExerciseComplete is reached. It is held only
        /// on this object, not in the saved data.
        /// </summary>
        bool typeChanged = false;

        /// <summary>
        /// New tasks are accepted only in Spawning, Idle or ExerciseComplete, and only when there
        /// is no current task or it can be interrupted.
        /// </summary>
        public override bool CanSetTask => (data.state == PersonState.Spawning || data.state == PersonState.Idle || data.state == PersonState.ExerciseComplete) && (task == null || task.Interruptable);

        protected new PersonSportsmanData data => (PersonSportsmanData)base.data;

        public SportsmanType sportsmanType => data.sportsmanType;

        public int currentSportExerciseId => data.currentSportExerciseId;

        /// <summary>
        /// While training on a valid sport exercise found in the table, this returns that
        /// exercise's target type. Otherwise it returns the current type, so a sportsman training
        /// toward a new type already reports it here.
        /// </summary>
        public SportsmanType currentOrNextSportsmanType
        {
            get
            {
                if (isTraining && currentSportExerciseId != SportExercise.InvalidId)
                {
                    var sportExercise = DataTables.instance.sportExercises.FirstOrDefault(se => se.id == currentSportExerciseId);

                    if (sportExercise != null)
                    {
                        return sportExercise.trainTo;
                    }
                }
                return sportsmanType;
            }
        }

        public override string spawnRoomZoneName => sportsmanSpawnRoomZoneName;
        public override string despawnRoomZoneName => sportsmanDespawnRoomZoneName;
        public override string lobbyRoomZoneName => sportsmanLobbyRoomZoneName;
        public override string idleZoneName => sportsmanIdleZoneName;

        public PersonSportsman(PersonSportsmanData personSportsmanData) : base(personSportsmanData)
        { }

        public PersonSportsman(PersonSportsmanData personSportsmanData, Person convertFrom) : base(personSportsmanData, convertFrom)
        { }

        public static Person Instantiate(PersonData personData, bool strict)
        {
            return (personData.GetType() == typeof(PersonSportsmanData))
                ? new PersonSportsman(personData as PersonSportsmanData)
                : null;
        }

        public override void OnPostCreate(EntranceMode entranceMode)
        {
            SetTask(new TaskIdle());
            base.OnPostCreate(entranceMode);
        }

        public override void OnLoaded()
        {
            SetTask(new TaskIdle());
        }

        /// <summary>
        /// Both abort and activation of the delegate set Idle and send the entered event, so an
        /// interrupted walk still counts as entering. With an entrance mode given, the walk is
        /// running, or fast running for ImmediateEntranceFast; without one, the default TaskGoto
        /// mode is used.
        /// </summary>
        public override void EnterRoom(EntranceMode? entranceMode = null, MovementSettings movementSettings = null)
        {
            ChangeState(PersonState.Entering);

            var taskDelegate = new TaskDelegate(new TaskDelegate.Settings
            {
                isInterruptable = task => true,
                onAborted = task =>
                {
                    ChangeState(Data.Person.PersonState.Idle);
                    StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Send(task.Person);
                },
                onActivated = task =>
                {
                    ChangeState(Data.Person.PersonState.Idle);
                    StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>.Send(task.Person);
                }
            });

            taskDelegate.AddTask(this, entranceMode.HasValue
                ? new TaskGoto(
                        new ZoneDestination(lobbyRoomZoneName),
                        movementSettings ?? DataTables.instance.balanceData.Characters.Movement.EnteringRoom,
                        entranceMode.Value == EntranceMode.ImmediateEntranceFast ? MovementMode.Running_PersonFast : MovementMode.Running)
                : new TaskGoto(
                        new ZoneDestination(lobbyRoomZoneName),
                        movementSettings ?? DataTables.instance.balanceData.Characters.Movement.EnteringRoom));

            SetTask(taskDelegate);
        }

        /// <summary>
        /// Sportsmen may use any equipment at any tier.
        /// </summary>
        public override bool CanUseEquipment(Equipment equipment, int tier)
        {
            return true;
        }

        public override bool CanUseEquipment(Equipment equipment)
        {
            return true;
        }

        public override void OnStateChanged(PersonState oldState, PersonState newState)
        {
            base.OnStateChanged(oldState, newState);

            // Leaving Idle deselects the sportsman, and arriving in Idle from Spawning refreshes
            // the appearance for the current type.
            if (newState != PersonState.Idle)
            {
                PersonManager.DeselectCharacterIfSelectedRequest(id);
            }

            if (newState == PersonState.Idle)
            {
                if (oldState == PersonState.Spawning)
                {
                    PersonManager.UpdateSportsmanAppearance(ref data.appearance, sportsmanType);

                    StaticEvent<CharacterAppearanceChangedEvent.Delegate, Person>.Send(this);
                }
            }
            else if (newState == PersonState.ExerciseComplete)
            {
                // Type-change and appearance events are sent here, once per change recorded by
                // AboutToEndExercise.
                if (typeChanged)
                {
                    typeChanged = false;
                    StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Send(this, sportsmanType);
                    StaticEvent<CharacterAppearanceChangedEvent.Delegate, Person>.Send(this);
                }
            }

            SaveRequested.Dispatch(Core.Saves.SaveType.OnThisFrame);
        }

        public override bool SelectRequest()
        {
            return isSelectable;
        }

        public override void OnSelected()
        {
            base.OnSelected();
            // Selecting a sportsman who finished an exercise returns him to Idle.
            if (data.state == PersonState.ExerciseComplete)
            {
                ChangeState(PersonState.Idle);
            }
        }

        public override void Quit()
        {
            LeaveRoom(false);
        }

        /// <summary>
        /// Always lets the exercise end. If the recorded sport exercise targets a different type,
        /// the type is switched, the recorded id is reset to InvalidId and the appearance is
        /// updated, while the events wait for ExerciseComplete.
        /// </summary>
        public override bool AboutToEndExercise(ExerciseFlags flags)
        {
            if (currentSportExerciseId != SportExercise.InvalidId)
            {
                var sportExercise = DataTables.instance.sportExercises.FirstOrDefault(se => se.id == currentSportExerciseId);

                if (sportExercise != null && sportExercise.trainTo != sportsmanType)
                {
                    data.sportsmanType = sportExercise.trainTo;
                    data.currentSportExerciseId = SportExercise.InvalidId;

                    PersonManager.UpdateSportsmanAppearance(ref data.appearance, sportsmanType);

                    typeChanged = true;
                }
            }

            return true;
        }

        public bool TryToUseEquipment(Equipment equipment, Data.Exercise exercise, SportExercise sportExercise, TimeSpan? customDuration = null)
        {
            // During spawning, the walk-in tasks are reset only if CanSetTask allows it; otherwise
            // the request fails without changes.
            if (state == Data.Person.PersonState.Spawning)
            {
                if (CanSetTask)
                {
                    ResetTasks();
                }
                else
                {
                    return false;
                }
            }

            // Uses the custom duration when given, or else the sport exercise's own duration. On
            // success it records the sport exercise id for AboutToEndExercise and requests a save
            // this frame.
            if (TryToUseEquipment(equipment, exercise, ExerciseInitiator.None, customDuration ?? sportExercise.duration))
            {
                data.currentSportExerciseId = sportExercise.id;

                SaveRequested.Dispatch(Core.Saves.SaveType.OnThisFrame);

                return true;
            }

            return false;
        }
    }
}

/*
 * Runs a background passerby that cannot be selected or controlled. On creation it walks from its
 * spawn zone to the despawn zone and is then removed through the person manager. It is built only
 * for plain PersonData in non-strict instantiation, and on load it is just given an idle task.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons
{
    public class PersonPasserby : Person
    {
        public static readonly string passerbySpawnRoomZoneName = "passerby_spawn";
        public static readonly string passerbyDespawnRoomZoneName = "passerby_despawn";

        public override string spawnRoomZoneName => passerbySpawnRoomZoneName;
        public override string despawnRoomZoneName => passerbyDespawnRoomZoneName;
        /// <summary>
        /// Passersby have no lobby or idle zone, so both names are empty.
        /// </summary>
        public override string lobbyRoomZoneName => string.Empty;
        public override string idleZoneName => string.Empty;

        public override bool isSelectable => false;
        public override bool isPlayerControllable => false;

        public PersonPasserby(PersonData personData) : base(personData)
        {
        }
        
        public static Person Instantiate(PersonData personData, bool strict)
        {
            // Strict mode always returns null, and only the exact PersonData type matches, so
            // subclass data is left to other person types.
            return (!strict && personData.GetType() == typeof(PersonData))
                ? new PersonPasserby(personData)
                : null;
        }

        /// <summary>
        /// Creation skips the base logic and starts the walk straight away.
        /// </summary>
        public override void OnPostCreate(EntranceMode entranceMode)
        {
            SetTask(new TaskIdle());
            EnterRoom(entranceMode);
        }

        public override void OnLoaded()
        {
            SetTask(new TaskIdle());
        }

        public override void EnterRoom(EntranceMode? entranceMode = null, MovementSettings movementSettings = null)
        {
            ChangeState(PersonState.Entering);

            // Kills this person by id, used as the delegate's onActivated callback.
            var killCharacter = new System.Action<Tasks.Task>(task => PersonManager.KillCharacterRequest(id));

            var taskDelegate = new Tasks.TaskDelegate(new Tasks.TaskDelegate.Settings
            {
                isInterruptable = task => true,
                onActivated = killCharacter
            });

            // Walks to the despawn zone with the given movement settings, or the passerby walking
            // defaults when none are given.
            taskDelegate.AddTask(this, new TaskGoto(
                new ZoneDestination(PersonPasserby.passerbyDespawnRoomZoneName),
                movementSettings ?? DataTables.instance.balanceData.Characters.Movement.PasserbyWalking, true));

            SetTask(taskDelegate);
        }
    }
}

using System.Collections.Generic;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Facade
{
    /// <summary>
    /// The person manager while visiting another gym: its persons are restored and go about their
    /// business, but nobody new comes in and the player cannot direct anyone.
    /// </summary>
    public class LogicPersonManagerDemo : LogicPersonManagerGame
    {
        public override PersonVisitor CreateVisitor(RoomType roomName, Person.EntranceMode entranceMode,
            string spawnZoneName = null, List<VisitorQuestObjectiveData> predefined = null) => null;

        public override bool SelectCharacterRequest(int id) => false;
        public override bool KickRequest(int id) => false;
        public override bool ClaimQuestRequest(Person person) => false;
        public override bool MoveCharacterRequest(int id, RoomCoordinates coords) => false;
        public override bool UseEquipmentRequest(Person person, Estate.Equipment equipment, Data.Exercise exercise, ExerciseInitiator initiator) => false;
        public override bool SkipAll() => false;
    }
}

using System;
using System.Collections.Generic;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons
{
    /// <summary>
    /// The live persons of the gym and the requests other logic makes about them.
    /// </summary>
    public interface IPersonManager
    {
        IDictionary<int, Person> persons { get; }
        int sportsmenCapacityLevel { get; set; }
        bool hasSelection { get; }
        int selectedCharacterId { get; }
        ISkipSettings ExerciseSkipSettings { get; }
        ISkipSettings ExerciseSkipSettingsNoFree { get; }
        ISkipSettings SkipAllSkipSettings { get; }
        Cost SkipCostForAllVisitors { get; }

        event CharacterSelectionEvent CharacterSelectionEvent;
        event Facade.CharacterStateChangedEvent CharacterStateChangedEvent;
        event Facade.SportsmanTypeChangedEvent SportsmanTypeChangedEvent;

        Person GetPerson(int id);
        Person GetPersonById(int id);
        int GetCharactersCount(Type personType = null, string roomName = null, params PersonState[] states);
        QuestStage? GetQuestStage(int id);

        PersonVisitor CreateVisitor(RoomType roomName, Person.EntranceMode entranceMode, string spawnZoneName = null, List<VisitorQuestObjectiveData> predefined = null);
        PersonJuicer CreateJuicer(RoomType roomName, Person.EntranceMode entranceMode, string spawnZoneName = null);
        PersonPasserby CreatePasserby(RoomType roomName, Person.EntranceMode entranceMode, string spawnZoneName = null);
        PersonSportsman CreateSportsman(RoomType roomName, Person.EntranceMode entranceMode, SportsmanType sportsmanType, PersonAppearance.Gender gender, string name = null, string spawnZoneName = null);
        PersonSportsman CreateSportsman(RoomType roomName, Person.EntranceMode entranceMode, SportsmanType sportsmanType, PersonAppearance appearance, string name = null, string spawnZoneName = null);
        PersonTrainer CreateTrainer(RoomType roomName, Person.EntranceMode entranceMode, string name, string spawnZoneName = null);
        PersonSportsman BecameSportsman(PersonVisitor visitor, SportsmanType sportsmanType, RoomType roomName, Person.EntranceMode entranceMode);
        PersonJuicer BecameJuicer(PersonVisitor visitor, RoomType roomName, Person.EntranceMode entranceMode);
        PersonTrainerClient BecameTrainerClient(PersonVisitor visitor, RoomType newRoomName);

        bool SelectCharacterRequest(int id);
        void DeselectCharacterIfSelectedRequest(int id);
        void SetCharactersSelectionMode(bool allowSelection);
        bool KickRequest(int id);
        bool ClaimQuestRequest(Person person);
        bool ClaimQuestRequest(int id);
        bool MoveCharacterRequest(int id, RoomCoordinates coords);
        void KillCharacterRequest(int id);
        bool UseEquipmentRequest(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator);
        bool SkipAll();

        IEnumerable<PersonSportsman> GetSportsmen();
        int GetSportsmanCount(SportsmanType? sportsmanType, string roomName = null, params PersonState[] states);
        PersonSportsman GetSportsman(SportsmanType? sportsmanType, RoomType roomName = (RoomType)(-1), params PersonState[] states);
        int RemoveSportsmen(SportsmanType sportsmanType, int count);
        string GenerateRandomName(PersonAppearance.Gender gender, bool unique = true);
        void UpdateSportsmanAppearance(ref PersonAppearance appearance, SportsmanType sportsmanType);
        void SetPersonName(int id, string name);
        PersonAppearance GetTrainerAppearance(int trainerIdx);
    }
}

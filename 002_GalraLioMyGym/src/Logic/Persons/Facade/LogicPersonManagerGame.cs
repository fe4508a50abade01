using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Persons.Facade
{
    /// <summary>
    /// The person manager of the player's own gym: spawns visitors with quests, restores the
    /// saved persons (running exercises go on, trainers' clients train through the time the game
    /// was closed), keeps the one selected character and answers the player's requests.
    /// </summary>
    public class LogicPersonManagerGame : LogicPersonManagerBase
    {
        [Inject] public LogicQuests LogicQuests { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }

        /// <summary>
        /// Save-record to person factories, tried in order; the first that accepts the record
        /// builds the person (strict first, then any that accepts plain records).
        /// </summary>
        protected static readonly Func<PersonData, bool, Person>[] instantiators =
        {
            PersonTrainer.Instantiate,
            PersonTrainerClient.Instantiate,
            PersonVisitor.Instantiate,
            PersonSportsman.Instantiate,
            PersonJuicer.Instantiate,
            PersonPasserby.Instantiate
        };

        private int selectedId = PersonData.InvalidId;
        private bool selectionAllowed = true;

        public override bool hasSelection => selectedId != PersonData.InvalidId;
        public override int selectedCharacterId => selectedId;

        protected override void Update()
        {
            base.Update();
            if (Game.HasStarted && !Game.IsGamePaused)
            {
                var dt = Time.deltaTime;
                foreach (var visitor in persons.Values.OfType<PersonVisitor>().ToArray())
                    visitor.UpdatePatience(dt);
            }
        }

        /// <summary>
        /// A new visitor with a quest drawn from the tables (or the predefined objectives).
        /// </summary>
        public override PersonVisitor CreateVisitor(RoomType roomName, Person.EntranceMode entranceMode,
            string spawnZoneName = null, List<VisitorQuestObjectiveData> predefined = null)
        {
            int newId = persons.ProposeKey();
            var questData = new VisitorQuestData(newId);
            var personData = new PersonVisitorData(newId, PlayerProfile?.level ?? 1, roomName, questData);
            persistentData.PersonsData.Add(personData);
            RandomizeAppearance(ref personData.appearance, PersonAppearance.ViewType.ClientNPC);
            personData.name = GenerateRandomName(personData.appearance.gender);

            var visitor = new PersonVisitor(personData);
            Binder.injector.Inject(visitor);
            persons.Add(newId, visitor);
            if (predefined != null && LogicQuests?.visitorQuests != null)
                visitor.visitorQuest = LogicQuests.visitorQuests.GeneratePredefinedQuest(questData, predefined);
            visitor.OnCreated(epm, spawnZoneName);
            visitor.OnPostCreate(entranceMode);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return visitor;
        }

        /// <summary>
        /// Builds the saved persons, then lets each resume (all exist by then, so trainers find
        /// their clients), runs the trainers' offline work for the time away, and finishes what
        /// ended meanwhile.
        /// </summary>
        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            var restored = new List<Person>();
            foreach (var personData in persistentData.PersonsData.ToArray())
            {
                var person = Instantiate(personData);
                if (person == null || persons.ContainsKey(personData.id))
                {
                    Debug.LogWarningFormat("Cannot restore person {0} ({1}), dropped.", personData.id, personData.GetType().Name);
                    persistentData.PersonsData.Remove(personData);
                    continue;
                }
                Binder.injector.Inject(person);
                persons.Add(personData.id, person);
                restored.Add(person);
            }

            foreach (var person in restored)
            {
                person.OnRestored(epm);
                person.OnLoaded();
            }

            if (EquipmentManager != null)
            {
                foreach (var room in restored.OfType<PersonTrainer>().Select(t => t.roomType).Distinct().ToArray())
                    new OfflineTrainer(room, EquipmentManager.Equipments, persons, loadTimeUTC, timePassedSinceSave).Simulate();
            }

            foreach (var person in restored)
                person.OnPostLoad(timePassedSinceSave, loadTimeUTC);
        }

        protected static Person Instantiate(PersonData personData)
        {
            foreach (var strict in new[] { true, false })
                foreach (var instantiate in instantiators)
                {
                    var person = instantiate(personData, strict);
                    if (person != null)
                        return person;
                }
            return null;
        }

        /// <summary>
        /// The actor reports where the character stands; the person keeps it for saving.
        /// </summary>
        public void OnCharacterPositionUpdated(int id, RoomCoordinates position, float heading)
        {
            var person = GetPerson(id);
            if (person == null)
                return;
            person.position = position;
            person.heading = heading;
        }

        #region Requests

        public override bool SelectCharacterRequest(int id)
        {
            if (id == PersonData.InvalidId)
            {
                DeselectCharacterIfSelectedRequest(selectedId);
                return false;
            }
            var person = GetPerson(id);
            if (!selectionAllowed || person == null || !person.SelectRequest())
                return false;
            if (selectedId == id)
                return true;
            DeselectCharacterIfSelectedRequest(selectedId);
            selectedId = id;
            StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Send(person, true, true);
            person.OnSelected();
            return true;
        }

        public override void DeselectCharacterIfSelectedRequest(int id)
        {
            if (id == PersonData.InvalidId || selectedId != id)
                return;
            selectedId = PersonData.InvalidId;
            var person = GetPerson(id);
            if (person == null)
                return;
            person.OnDeselected();
            StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Send(person, false, false);
        }

        public override void DeselectCharacterIfSelectedRequest()
        {
            DeselectCharacterIfSelectedRequest(selectedId);
        }

        public override void SetCharactersSelectionMode(bool allowSelection)
        {
            selectionAllowed = allowSelection;
            if (!allowSelection)
                DeselectCharacterIfSelectedRequest(selectedId);
        }

        public override bool KickRequest(int id)
        {
            var person = GetPerson(id);
            if (person == null || !person.KickRequest())
                return false;
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return true;
        }

        public override bool ClaimQuestRequest(Person person)
        {
            if (person == null || !person.ClaimQuestRequest())
                return false;
            DeselectCharacterIfSelectedRequest(person.id);
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return true;
        }

        public override bool ClaimQuestRequest(int id) => ClaimQuestRequest(GetPerson(id));

        /// <summary>
        /// Finishes every skippable visitor exercise, each paid at its own skip price.
        /// </summary>
        public override bool SkipAll()
        {
            bool any = false;
            foreach (var visitor in persons.Values.OfType<PersonVisitor>().Where(v => v.CanSkipAll).ToArray())
            {
                var price = visitor.SkipSettings?.CalculateCostForTime(visitor.TimeLeft);
                if (price != null && !PlayerProfile.SpendMoney(price, new SpendingInfo("SkipAll", "SkipAll")))
                    break;
                visitor.DoSkipExercise();
                any = true;
            }
            if (any)
                ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return any;
        }

        #endregion
    }
}

/*
 * Keeps the logic-side registry of the gym's people (juicers, passersby, sportsmen, trainers and
 * trainer clients made here, visitors made by subclasses through CreateVisitor), creates and
 * converts them, and mirrors their saved data into a CharactersSaveModel. Each frame Update
 * advances every person's task, while sentenced persons are only queued and are destroyed in
 * LateUpdate together with their save entry. Person events raised by the logic are subscribed in
 * PreStart, unsubscribed in CleanUp, and forwarded by person id to epm, with a few re-raised as
 * public C# events. Appearance helpers pick head meshes and clothes from the costume tables, and
 * name generation draws from first and last name tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Collections;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager;
using GalraLio.MyGym.Data;
using static GalraLio.MyGym.Data.BalanceData;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Settings;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Persons.Facade
{
	/// <summary>
	/// Manages creation and actions of persons like characters (people who visits a gym) and trainers (people who
	/// helps and advice characters).
	/// </summary>
	public abstract class LogicPersonManagerBase : LogicComponent<IPresentationCharacterManager, ILogicPersonManager>, ILogicPersonManager
	{
		/// <summary>
		/// Live persons keyed by id; the key is taken from ProposeKey or ProposeNegativeKeyAtFirst
		/// before the person is built, and the same id is stored in the person's data.
		/// </summary>
		protected AutoKeyIntDictionary<Person> persons;
		/// <summary>
		/// Ids queued by OnCharacterSentencedEvent, without duplicates, and drained by
		/// CleanupSentenced in LateUpdate; destruction is deferred here rather than done inside the
		/// handler.
		/// </summary>
		protected List<int> sentencedPersons = new List<int>(capacity: 16);

		/// <summary>
		/// Lazily built wrappers around the balance-data skip settings; each is created on first
		/// access by its property below and then reused.
		/// </summary>
		protected ISkipSettings cachedWorkoutSkipSettings;
		protected ISkipSettings cachedWorkoutSkipSettingsNoFree;
		protected ISkipSettings cachedSkipAllSkipSettings;
		/// <summary>
		/// Save model whose PersonsData list holds the data of every persisted person; the create
		/// and convert methods add and remove entries, and Serialize hands the same object back.
		/// </summary>
		protected CharactersSaveModel persistentData;
		/// <summary>
		/// Starting capacity for the persons dictionary created in PreStart.
		/// </summary>
		protected readonly static int personsInitialCapacity = 64;

		[Inject] public LogicSportsmen Sportsmen { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public Game Game { get; set; }

		public event CharacterSelectionEvent CharacterSelectionEvent;
		public event CharacterStateChangedEvent CharacterStateChangedEvent;
		public event CharacterEnteredRoomEvent CharacterEnteredRoomEvent;
		public event CharacterLeavingRoomEvent CharacterLeavingRoomEvent;
		public event CharacterTypeChangedEvent CharacterTypeChangedEvent;
		public event CharacterAppearanceChangedEvent CharacterAppearanceChangedEvent;
		public event SportsmanTypeChangedEvent SportsmanTypeChangedEvent;

		public abstract PersonVisitor CreateVisitor(RoomType roomName, Person.EntranceMode entranceMode, string spawnZoneName = null, List<VisitorQuestObjectiveData> predefined = null);

		/// <summary>
		/// Scans all entries for a person whose own id field matches; when none matches,
		/// FirstOrDefault yields a default pair whose Value is null, so the result is null.
		/// GetPerson below does the same by key lookup.
		/// </summary>
		public Person GetPersonById(int id)
		{
			return persons.FirstOrDefault(pair => pair.Value.id == id).Value;
		}
		/// <summary>
		/// Base defaults report no selection; subclasses that support selecting characters override
		/// these, and CleanupSentenced relies on selectedCharacterId to deselect a person before
		/// destroying it.
		/// </summary>
		public virtual bool hasSelection { get { return false; } }
		public virtual int selectedCharacterId { get { return PersonData.InvalidId; } }

		#region ILogicPersonManager implementation
		IDictionary<int, Person> IPersonManager.persons
		{
			get
			{
				return persons;
			}
		}

		/// <summary>
		/// Stored in the save model, so the level is serialized with the persons and reset to 0 by
		/// Cleanup.
		/// </summary>
		int IPersonManager.sportsmenCapacityLevel
		{
			get { return persistentData.SportsmenStorageLevel; }
			set { persistentData.SportsmenStorageLevel = value; }
		}

		/// <summary>
		/// Built once from the balance data on first read; later reads return the cached wrapper
		/// even if the balance data changes afterwards.
		/// </summary>
		public ISkipSettings ExerciseSkipSettings
		{
			get
			{
				return cachedWorkoutSkipSettings ?? (cachedWorkoutSkipSettings =
					new BalanceDataSkipSettings(DataTables.instance.balanceData.Characters.exerciseSkipSettings));
			}
		}

		public ISkipSettings ExerciseSkipSettingsNoFree
		{
			get
			{
				return cachedWorkoutSkipSettingsNoFree ?? (cachedWorkoutSkipSettingsNoFree =
					new BalanceDataSkipSettings(DataTables.instance.balanceData.Characters.exerciseSkipSettingsNoFree));
			}
		}

		public ISkipSettings SkipAllSkipSettings
		{
			get
			{
				return cachedSkipAllSkipSettings ?? (cachedSkipAllSkipSettings =
					new BalanceDataSkipSettings(DataTables.instance.balanceData.Characters.skipAllSkipSettings));
			}
		}

		public Priority LoadPriority { get { return Priority.Simple; } }

		/// <summary>
		/// Returns null below the configured player level for skip-all, or when the summed cost is
		/// not positive. Example: at a high enough level with three visitors that can skip all,
		/// costing 2, 3 and 5, the total is 10 and a bucks-only Cost of 10 is returned.
		/// </summary>
		public Cost SkipCostForAllVisitors
		{
			get
			{
				if (PlayerProfile.level >= DataTables.instance.balanceData.Constants.skipAllStartLevel)
				{
					List<PersonVisitor> validVisitors = persons.Values.OfType<PersonVisitor>().Where(p => p.CanSkipAll).ToList();
					int totalCost = validVisitors.Sum(visitor => visitor.SkipAllCost);

					return totalCost <= 0 ? null : new Cost(Cost.CostType.BucksOnly, totalCost);
				}
				else
				{
					return null;
				}
			}
		}
		#endregion

		/// <summary>
		/// The dictionary is created here, so it exists before any create or load method is used.
		/// Every handler added below has a matching removal in CleanUp; a new subscription needs
		/// both lines.
		/// </summary>
		protected override void PreStart()
		{
			persons = new AutoKeyIntDictionary<Person>(personsInitialCapacity);

			SetSelectionEvent.Event += OnSetSelectionEvent;
			Events.CharacterStateChangedEvent.Event += OnCharacterStateChangedEvent;
			CharacterDeathEvent.Event += OnCharacterDeathEvent;
			Events.CharacterEnteredRoomEvent.Event += OnCharacterEnteredRoomEvent;
			Events.CharacterLeavingRoomEvent.Event += OnCharacterLeavingRoomEvent;
			Events.CharacterTypeChangedEvent.Event += OnCharacterTypeChangedEvent;
			CharacterSentencedEvent.Event += OnCharacterSentencedEvent;
			CharacterTransferEvent.Event += OnCharacterTransferEvent;
			MoveCharacterEvent.Event += OnMoveCharacterEvent;
			StopCharacterEvent.Event += OnStopCharacterEvent;
			TeleportCharacterEvent.Event += OnTeleportCharacterEvent;
			ChangeCharacterMovementModeEvent.Event += OnChangeCharacterMovementModeEvent;
			CharacterSchedulePendingExerciseEvent.Event += OnCharacterSchedulePendingExerciseEvent;
			CharacterSwitchPendingExerciseEvent.Event += OnCharacterSwitchPendingExerciseEvent;
			CharacterCancelPendingExerciseEvent.Event += OnCharacterCancelPendingExerciseEvent;
			CharacterStartExerciseEvent.Event += OnCharacterStartExerciseEvent;
			CharacterSwitchExerciseEvent.Event += OnCharacterSwitchExerciseEvent;
			CharacterEndedExerciseEvent.Event += OnCharacterEndedExerciseEvent;
			PlayEmoteAnimationEvent.Event += OnPlayEmoteAnimationEvent;
			CharacterLookAtEvent.Event += OnCharacterLookAtEvent;
			CharacterRefusedExerciseEvent.Event += OnCharacterRefusedExerciseEvent;
			CharacterReadyToSkipExerciseEvent.Event += OnCharacterReadyToSkipExerciseEvent;
			Events.CharacterAppearanceChangedEvent.Event += OnCharacterAppearanceChangedEvent;
			Events.SportsmanTypeChangedEvent.Event += OnSportsmanTypeChangedEvent;
			CharacterLevelUpEvent.Event += OnCharacterLevelUpEvent;
		}

		/// <summary>
		/// Mirrors PreStart one for one so that no static event keeps calling this component after
		/// it is cleaned up.
		/// </summary>
		protected override void CleanUp()
		{
			SetSelectionEvent.Event -= OnSetSelectionEvent;
			Events.CharacterStateChangedEvent.Event -= OnCharacterStateChangedEvent;
			CharacterDeathEvent.Event -= OnCharacterDeathEvent;
			Events.CharacterEnteredRoomEvent.Event -= OnCharacterEnteredRoomEvent;
			Events.CharacterLeavingRoomEvent.Event -= OnCharacterLeavingRoomEvent;
			Events.CharacterTypeChangedEvent.Event -= OnCharacterTypeChangedEvent;
			CharacterSentencedEvent.Event -= OnCharacterSentencedEvent;
			CharacterTransferEvent.Event -= OnCharacterTransferEvent;
			MoveCharacterEvent.Event -= OnMoveCharacterEvent;
			StopCharacterEvent.Event -= OnStopCharacterEvent;
			TeleportCharacterEvent.Event -= OnTeleportCharacterEvent;
			ChangeCharacterMovementModeEvent.Event -= OnChangeCharacterMovementModeEvent;
			CharacterSchedulePendingExerciseEvent.Event -= OnCharacterSchedulePendingExerciseEvent;
			CharacterSwitchPendingExerciseEvent.Event -= OnCharacterSwitchPendingExerciseEvent;
			CharacterCancelPendingExerciseEvent.Event -= OnCharacterCancelPendingExerciseEvent;
			CharacterStartExerciseEvent.Event -= OnCharacterStartExerciseEvent;
			CharacterSwitchExerciseEvent.Event -= OnCharacterSwitchExerciseEvent;
			CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent;
			PlayEmoteAnimationEvent.Event -= OnPlayEmoteAnimationEvent;
			CharacterLookAtEvent.Event -= OnCharacterLookAtEvent;
			CharacterRefusedExerciseEvent.Event -= OnCharacterRefusedExerciseEvent;
			CharacterReadyToSkipExerciseEvent.Event -= OnCharacterReadyToSkipExerciseEvent;
			Events.CharacterAppearanceChangedEvent.Event -= OnCharacterAppearanceChangedEvent;
			Events.SportsmanTypeChangedEvent.Event -= OnSportsmanTypeChangedEvent;
			CharacterLevelUpEvent.Event -= OnCharacterLevelUpEvent;
		}

		/// <summary>
		/// Ticks persons only while the game has started and is not paused; tasks receive Unity's
		/// frame delta. Sentenced persons stay in the dictionary during this loop and are removed
		/// in LateUpdate.
		/// </summary>
		protected override void Update()
		{
			if (Game.HasStarted && !Game.IsGamePaused)
			{
				float deltaTime = Time.deltaTime;
				foreach (var pair in persons)
				{
					var person = pair.Value;
					person.UpdateTask(deltaTime);
				}
			}
		}
		
		/// <summary>
		/// Removing sentenced persons here, after all Update calls of the frame, keeps persons
		/// intact while Update enumerates it; the same started and not-paused gate applies.
		/// </summary>
		protected override void LateUpdate()
		{
			if (Game.HasStarted && !Game.IsGamePaused)
			{
				CleanupSentenced();
			}
		}

		/// <summary>
		/// Creates juicer Person.
		/// NOTE: Person instance is temporary, will be deleted when juicer changes room.
		/// </summary>
		/// <param name="roomName"></param>
		/// <returns></returns>
		public virtual PersonJuicer CreateJuicer(RoomType roomName, Person.EntranceMode entranceMode, string spawnZoneName = null)
		{
			// No juicer is made unless at least one storage resource has the category "Juice"; in
			// that case null is returned before any id is taken or data added.
			if (DataTables.instance.balanceData.Storage.Resources
			               .Where(x => x.Value.category == "Juice")
			               .ToArray()
			               .Length == 0) return null;
			// The data is added to persistentData before the person is built, so the juicer is
			// saved; the name is made unique against current persons using the randomized gender.
			int newId = persons.ProposeKey();
			JuiceQuestData questData = new JuiceQuestData(newId);

			PersonJuicerData personData = new PersonJuicerData(id: newId, level: 100, roomType: roomName, questData);
			persistentData.PersonsData.Add(personData);
			RandomizeAppearance(ref personData.appearance, PersonAppearance.ViewType.JuicerNPC);
			personData.name = GenerateRandomName(personData.appearance.gender);

			// Every create method follows this order: build the person from its data, inject
			// dependencies, register it under the new id, then run OnCreated with epm and the
			// spawn zone and OnPostCreate with the entrance mode.
			PersonJuicer juicer = new PersonJuicer(personData);
			Binder.injector.Inject(juicer);
			persons.Add(newId, juicer);
			juicer.OnCreated(epm, spawnZoneName);
			juicer.OnPostCreate(entranceMode);

			// The save is requested for this frame so the new data entry is written promptly.
			ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			return juicer;
		}

		/// <summary>
		/// Creates passerby Person.
		/// NOTE: Person instance is temporary, will be deleted when passerby changes room.
		/// </summary>
		/// <param name="roomName"></param>
		/// <returns></returns>
		public virtual PersonPasserby CreatePasserby(RoomType roomName, Person.EntranceMode entranceMode, string spawnZoneName = null)
		{
			// Passersby get their key from ProposeNegativeKeyAtFirst, are never added to
			// persistentData and schedule no save, so they exist only in the live dictionary;
			// their names are not checked for uniqueness.
			int newId = persons.ProposeNegativeKeyAtFirst();
			PersonData personData = new PersonData(id: newId, level: 1, roomType: roomName);

			RandomizeAppearance(ref personData.appearance, PersonAppearance.ViewType.GardenerNPC);
			personData.name = GenerateRandomName(personData.appearance.gender, unique: false);

			PersonPasserby passerby = new PersonPasserby(personData);

			Binder.injector.Inject(passerby);
			persons.Add(newId, passerby);
			passerby.OnCreated(epm, spawnZoneName);
			passerby.OnPostCreate(entranceMode);

			return passerby;
		}

		/// <summary>
		/// Creates sportsman Person.
		///
		/// NOTE: Consider calling  ScheduleSave(ScheduledSaveType.SaveOnThisFrame) after using this method.
		/// </summary>
		/// <param name="roomType"></param>
		/// <param name="name"></param>
		/// <param name="gender"></param>
		/// <param name="sportsmanType"></param>
		/// <returns></returns>
		public virtual PersonSportsman CreateSportsman(RoomType roomName, Person.EntranceMode entranceMode, SportsmanType sportsmanType, PersonAppearance.Gender gender, string name = null, string spawnZoneName = null)
		{
			// Level 100 and the given sportsman type are stored in the new data, which joins the
			// save list at once.
			int newId = persons.ProposeKey();
			PersonSportsmanData personData = new PersonSportsmanData(id: newId, level: 100, roomType: roomName, sportsmanType: sportsmanType);
			persistentData.PersonsData.Add(personData);

			// The appearance gets the requested gender, a random race and JuicerNPC head and
			// clothes, then sport-club torso and legs; bodyType is not set by that helper and is
			// fixed to Male on the next lines.
			RandomizeAppearanceForSportsman(ref personData.appearance, gender, PersonAppearance.ViewType.SportsmanRegular, sportsmanType);
			// A supplied name is kept as is; only a null name triggers random unique generation.
			personData.name = name ?? GenerateRandomName(gender);
			personData.appearance.bodyType = PersonAppearance.BodyType.Male;

			PersonSportsman sportsman = new PersonSportsman(personData);

			Binder.injector.Inject(sportsman);
			persons.Add(newId, sportsman);
			sportsman.OnCreated(epm, spawnZoneName);
			sportsman.OnPostCreate(entranceMode);

			ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			return sportsman;
		}

		/// <summary>
		/// Creates sportsman Person.
		/// NOTE: Consider calling  ScheduleSave(ScheduledSaveType.SaveOnThisFrame) after using this method.
		/// </summary>
		public virtual PersonSportsman CreateSportsman(RoomType roomName, Person.EntranceMode entranceMode, SportsmanType sportsmanType, PersonAppearance appearance, string name = null, string spawnZoneName = null)
		{

			// This overload starts from a ready appearance: its gender drives the name, and
			// UpdateSportsmanAppearance then replaces torso and legs clothes with the sport-club
			// costume, so bodyParts must already hold three parts.
			int newId = persons.ProposeKey();
			PersonSportsmanData personData = new PersonSportsmanData(id: newId, level: 100, roomType: roomName, sportsmanType: sportsmanType);
			{
				personData.appearance = appearance;
				personData.name = name ?? GenerateRandomName(personData.appearance.gender, unique: true);
				UpdateSportsmanAppearance(ref personData.appearance, sportsmanType);
			}
			// Unlike the other overload, the data is added to the save list only after name and
			// appearance are set.
			persistentData.PersonsData.Add(personData);

			PersonSportsman sportsman = new PersonSportsman(personData);

			Binder.injector.Inject(sportsman);
			persons.Add(newId, sportsman);
			sportsman.OnCreated(epm, spawnZoneName);
			sportsman.OnPostCreate(entranceMode);

			ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			return sportsman;
		}

		/// <summary>
		///
		/// NOTE: Consider calling  ScheduleSave(ScheduledSaveType.SaveOnThisFrame) after using this method.
		/// </summary>
		/// <param name="roomName"></param>
		/// <returns></returns>
		public virtual PersonTrainer CreateTrainer(RoomType roomName, Person.EntranceMode entranceMode, string name, string spawnZoneName = null)
		{
			// The trainer count is taken before the new trainer is registered, so the first
			// trainer gets appearance index 0, the second index 1, and so on.
			int newId = persons.ProposeKey();
			int trainersCreatedNum = persons.Values.Count(x => x is PersonTrainer);

			PersonTrainerData personData = new PersonTrainerData(id: newId, level: 1, roomType: roomName);
			// SelectAppearanceForTrainer picks gender, race and costume by index; bodyType is
			// forced to Male after it, and the name is taken as given with no uniqueness check.
			SelectAppearanceForTrainer(ref personData.appearance, trainersCreatedNum);
			personData.appearance.bodyType = PersonAppearance.BodyType.Male;
			personData.name = name;
			persistentData.PersonsData.Add(personData);

			PersonTrainer trainer = new PersonTrainer(personData);

			Binder.injector.Inject(trainer);
			persons.Add(newId, trainer);
			trainer.OnCreated(epm, spawnZoneName);
			trainer.OnPostCreate(entranceMode);

			ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			return trainer;
		}

		/// <summary>
		/// The visitor builds the replacement and hands back both its old and new data so the save
		/// list can swap one for the other.
		/// </summary>
		public virtual PersonSportsman BecameSportsman(PersonVisitor visitor, SportsmanType sportsmanType, RoomType roomName, Person.EntranceMode entranceMode)
		{
			PersonVisitorData outVisitorData;
			PersonSportsmanData outSportsmanData;
			PersonSportsman sportsman = visitor.BecameSportsman(sportsmanType, out outVisitorData, out outSportsmanData);

			persistentData.PersonsData.Remove(outVisitorData);
			persistentData.PersonsData.Add(outSportsmanData);
			// The visitor entry is removed before the new one is added, so the add cannot collide
			// if the sportsman keeps the visitor's id.
			persons.Remove(visitor.id);
			persons.Add(sportsman.id, sportsman);

			visitor = null; //In any case we're not counting on this object cuz its invalid
			// The type-change event goes out before OnConverted, so presentation rebinds to the
			// new object before the converted person enters the room.
			Events.CharacterTypeChangedEvent.Send(sportsman); ////NOTE: text bubble will no longer point on visitor and would point on sportsman
			sportsman.OnConverted(roomName, entranceMode);

			ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			return sportsman;
		}

		/// <summary>
		/// Same swap as BecameSportsman: save data, dictionary entry, type-change event, then
		/// OnConverted with the given room and entrance mode, followed by a save this frame.
		/// </summary>
		public virtual PersonJuicer BecameJuicer(PersonVisitor visitor, RoomType roomName, Person.EntranceMode entranceMode)
		{
			PersonVisitorData outVisitorData;
			PersonJuicerData outSportsmanData;
			PersonJuicer juicer = visitor.BecameJuicer(out outVisitorData, out outSportsmanData);

			persistentData.PersonsData.Remove(outVisitorData);
			persistentData.PersonsData.Add(outSportsmanData);
			persons.Remove(visitor.id);
			persons.Add(juicer.id, juicer);

			visitor = null; //In any case we're not counting on this object cuz its invalid
			Events.CharacterTypeChangedEvent.Send(juicer); ////NOTE: text bubble will no longer point on visitor and would point on juicer
			juicer.OnConverted(roomName, entranceMode);

			ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			return juicer;
		}

		/// <summary>
		/// The client's clothes are re-rolled from ClientNPC costumes while the head mesh is kept
		/// (generateHead false reuses bodyParts[0]); the client then enters its own roomType
		/// immediately.
		/// </summary>
		public virtual PersonTrainerClient BecameTrainerClient(PersonVisitor visitor, RoomType newRoomName)
		{
			PersonVisitorData outVisitorData;
			PersonTrainerClientData outClientData;
			PersonTrainerClient client = visitor.BecameTrainerClient(out outVisitorData, out outClientData);

			RandomizeCostume(ref outClientData.appearance, PersonAppearance.ViewType.ClientNPC, generateHead: false);
			persistentData.PersonsData.Remove(outVisitorData);
			persistentData.PersonsData.Add(outClientData);
			persons.Remove(visitor.id);
			persons.Add(client.id, client);

			visitor = null; //In any case we're not counting on this object cuz its invalid

			Events.CharacterTypeChangedEvent.Send(client);
			client.OnConverted(client.roomType, Person.EntranceMode.ImmediateEntrance);

			ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			return client;
		}

		#region Request methods

		/// <summary>
		/// Gets person.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public Person GetPerson(int id)
		{
			// Returns null for an unknown id instead of throwing.
			Person person;
			if (!persons.TryGetValue(id, out person)) return null;

			return person;
		}

		/// <summary>
		/// Gets persons count.
		/// </summary>
		/// <returns></returns>
		/// <param name="personType">Person type.</param>
		/// <param name="roomName">Room name.</param>
		/// <param name="states">States.</param>
		public int GetCharactersCount(Type personType = null, string roomName = null, params PersonState[] states)
		{
			// Filters combine: personType must match the exact runtime type (subclasses do not
			// count), roomName must be equal, and an empty or null states list accepts any state.
			// Example: GetCharactersCount(typeof(PersonTrainer)) counts trainers in every room and
			// state.
			int count = 0;
			foreach (Person person in persons.Values)
			{
				if (personType != null && personType != person.GetType()) continue;
				if (roomName != null && roomName != person.roomName) continue;
				if (states != null && states.Length != 0 && states.Contains(person.state) == false) continue;

				count++;
			}
			return count;
		}

		/// <summary>
		/// Selection, kick, quest claim and skip requests are refused by default; subclasses
		/// override them to act.
		/// </summary>
		public virtual bool SelectCharacterRequest(int id)
		{
			return false;
		}

		public virtual void DeselectCharacterIfSelectedRequest(int id)
		{
		}

		/// <summary>
		/// Null for an unknown id; otherwise the person's own quest stage, which may itself be
		/// null.
		/// </summary>
		public QuestStage? GetQuestStage(int id)
		{
			Person person;
			if (!persons.TryGetValue(id, out person)) return null;

			return person.GetQuestStage();
		}

		public virtual bool KickRequest(int id)
		{
			return false;
		}

		public virtual bool ClaimQuestRequest(Person person)
		{
			return false;
		}

		public virtual bool ClaimQuestRequest(int id)
		{
			return false;
		}

		/// <summary>
		/// Only player-controllable persons accept move requests; a successful request schedules a
		/// save soon rather than this frame.
		/// </summary>
		public virtual bool MoveCharacterRequest(int id, RoomCoordinates coords)
		{
			Person person;
			if (!persons.TryGetValue(id, out person)) return false;

			if (person.isPlayerControllable && person.MoveRequest(new CoordinatesDestination(coords)))
			{
				ScheduleSave(ScheduledSaveType.SaveSoon);
				return true;
			}

			return false;
		}

		/// <summary>
		/// An unknown id is ignored; otherwise the kill is delegated to the person.
		/// </summary>
		public virtual void KillCharacterRequest(int id)
		{
			Person person;
			if (!persons.TryGetValue(id, out person)) return;

			person.Kill();
		}

		/// <summary>
		/// On player's direct request handle person's using of equipment.
		///
		///  NOTE: Only requests from user's actions. To start NPC/internal exercises directly one needs to send an event
		/// CharacterSchedulePendingExerciseEvent. (low level API)
		/// </summary>
		/// <returns></returns>
		/// <param name="person"></param>
		/// <param name="equipment"></param>
		/// <param name="exercise"></param>
		/// <param name="initiator"></param>
		public virtual bool UseEquipmentRequest(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator)
		{
			// Eligibility checks are left to the person; this returns whatever TryToUseEquipment
			// reports.
			return person.TryToUseEquipment(equipment, exercise, initiator);
		}

		/// <summary>
		/// Check person's for skipping eligibility, skip if allowed.
		/// Return if skip successful.
		/// </summary>
		public virtual bool SkipAll()
		{
			return false;
		}

		public virtual void SetCharactersSelectionMode(bool allowSelection)
		{
		}

		#endregion

		#region Sportsmen methods

		/// <summary>
		/// Gets sportsmen persons.
		/// </summary>
		/// <returns>The sportsmen.</returns>
		public IEnumerable<PersonSportsman> GetSportsmen()
		{
			// Returns a materialized list, so callers can iterate it while persons change.
			return persons.Values.OfType<PersonSportsman>().ToList();
		}

		/// <summary>
		/// Gets sportsmen persons count.
		/// </summary>
		/// <returns>The sportsmen count.</returns>
		/// <param name="sportsmanType">Sportsman type.</param>
		/// <param name="roomName">Room name.</param>
		/// <param name="states">States.</param>
		public int GetSportsmanCount(SportsmanType? sportsmanType, string roomName = null, params PersonState[] states)
		{
			// Uses an is check, so subclasses of PersonSportsman are counted too; a null
			// sportsmanType matches every type, and room and state filters work as in
			// GetCharactersCount.
			int count = 0;
			foreach (Person person in persons.Values)
			{
                if (!(person is PersonSportsman))
                {
                    continue;
                }

				var personSportsman = person as PersonSportsman;

				if (sportsmanType != null)
				{
					SportsmanType? currentType = sportsmanType;
					SportsmanType personSportsmanSportsmanType = personSportsman.sportsmanType;

					// Comparing the nullable against the person's type is true only when both hold
					// the same value; a mismatch skips the person.
					if (!(currentType == personSportsmanSportsmanType))
						continue;
				}

				if (roomName != null && roomName != person.roomName) continue;
				if (states != null && states.Length != 0 && states.Contains(person.state) == false) continue;

				count++;
			}

			return count;
		}

		/// <summary>
		/// Gets sportsman persons by specific type.
		/// </summary>
		/// <returns>First sportsman person.</returns>
		/// <param name="sportsmanType">Sportsman type.</param>
		/// <param name="roomName">Room name.</param>
		/// <param name="states">States.</param>
		public PersonSportsman GetSportsman(SportsmanType? sportsmanType, RoomType roomName = (RoomType)(-1),
			params PersonState[] states)
		{
			// Returns the first match in dictionary enumeration order, or null when none matches.
			foreach (Person person in persons.Values)
			{
                if (!(person is PersonSportsman))
                {
                    continue;
                }

                PersonSportsman personSportsman = (PersonSportsman)person;

                if (sportsmanType != null)
				{
					SportsmanType? currentType = sportsmanType;
					SportsmanType personSportsmanSportsmanType = personSportsman.sportsmanType;

					if (!(currentType == personSportsmanSportsmanType))
						continue;
				}

                // The default (RoomType)(-1) means any room; any other value must equal the
                // person's roomType.
                if ((int)roomName != -1 && roomName != person.roomType) continue;
                if (states != null && states.Length != 0 && states.Contains(person.state) == false) continue;

                return personSportsman;
			}

			return null;
		}

		/// <summary>
		/// Removes characters with a specified sportsman type up to defined number.
		/// NPCs that are in the process of exercising are not removed.
		/// </summary>
		/// <returns>The number of removed sportsmen.</returns>
		/// <param name="sportsmanType">Sportsman type.</param>
		/// <param name="count">Number of characters to remove.</param>
		public int RemoveSportsmen(SportsmanType sportsmanType, int count)
		{
			// The cap counts sportsmen of this type in every state, while the removal list below
			// excludes sentenced, leaving, working-out and pending-workout ones, so fewer than
			// requested can be removed. Example: count 5, three of the type with one in Workout:
			// cap is 3, two qualify, two quit, and 2 is returned.
			int charactersToRemove = Mathf.Min(count, GetSportsmanCount(sportsmanType));

			if (charactersToRemove <= 0)
			{
				return 0;
			}

			List<PersonSportsman> sportsmenToRemove = persons.Values
				.OfType<PersonSportsman>().Where(p => p.state != PersonState.Sentenced &&
					                                      p.state != PersonState.Leaving &&
					                                      p.state != PersonState.Workout &&
					                                      p.state != PersonState.WorkoutPending &&
					                                      p.sportsmanType == sportsmanType)
				.Take(charactersToRemove)
				.ToList();

			foreach (PersonSportsman sportsman in sportsmenToRemove)
			{
				// Quit is only started here; removal from persons happens later, through the
				// person's own flow.
				sportsman.Quit();
			}

			return sportsmenToRemove.Count();
		}

		/// <summary>
		/// The name tables are chosen by gender on every pass, and indexes come from Unity's
		/// integer Random.Range, whose upper bound is exclusive, so they fall in 0 to Count-1.
		/// </summary>
		public string GenerateRandomName(PersonAppearance.Gender gender, bool unique = true)
		{
			string fullTempString;
			do
			{
				Dictionary<int, PersonName> firstNamesDictionary = (gender == PersonAppearance.Gender.Male)
					? DataTables.instance.personFirstNamesMale
					: DataTables.instance.personFirstNamesFemale;

				Dictionary<int, PersonName> lastNamesDictionary = (gender == PersonAppearance.Gender.Male)
					? DataTables.instance.personLastNamesMale
					: DataTables.instance.personLastNamesFemale;

				PersonName firstName = firstNamesDictionary.Values.ElementAt(Random.Range(0, firstNamesDictionary.Count));
				PersonName lastName = lastNamesDictionary.Values.ElementAt(Random.Range(0, lastNamesDictionary.Count));

				fullTempString = string.Format("{0} {1}", firstName.name, lastName.name);
			} while (unique && persons.Values.Any(person => person.name == fullTempString));

			return fullTempString;
		}

		/// <summary>
		/// Overwrites only torso and legs clothes; head, gender and race stay as they are.
		/// </summary>
		public void UpdateSportsmanAppearance(ref PersonAppearance appearance, SportsmanType sportsmanType)
		{
			SelectCostumeForSportClub(ref appearance, sportsmanType);
		}

		#endregion

		/// <summary>
		/// Precondition: the id must be registered; GetPerson returns null for an unknown id and
		/// the assignment then throws.
		/// </summary>
		public void SetPersonName(int id, string name)
		{
			GetPerson(id).name = name;
		}

		/// <summary>
		/// Gets the trainer appearance. Used for setting portraits.
		/// </summary>
		/// <returns></returns>
		/// <param name="trainerIdx"></param>
		public PersonAppearance GetTrainerAppearance(int trainerIdx)
		{
			PersonAppearance appearance = new PersonAppearance();
			SelectAppearanceForTrainer(ref appearance, trainerIdx);
			return appearance;
		}

		#region IPersistent implementation

		/// <summary>
		/// The loaded model is kept by reference; Serialize returns this same object, so changes to
		/// persons' data entries are what gets saved.
		/// </summary>
		public virtual bool Deserialize(CharactersSaveModel obj)
		{
			persistentData = obj;
			return true;
		}

		public virtual CharactersSaveModel Serialize()
		{
			return persistentData;
		}

		/// <summary>
		/// Both a fresh game and a load start from an empty registry and an empty save list.
		/// </summary>
		public virtual void InitDefaultData()
		{
			Reinit();
		}

		public virtual void OnPreLoad()
		{
			Reinit();
		}

		public virtual void OnLoaded(bool success)
		{
		}

		public virtual void OnLoadSkipped()
		{
		}

		public abstract void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC);

		#endregion

		protected virtual void Reinit()
		{
			Cleanup();
		}

		/// <summary>
		/// Destroys every live person, empties the registry and the sentenced queue, and makes sure
		/// persistentData exists with an empty PersonsData list and storage level 0.
		/// </summary>
		private void Cleanup(bool endGame = false)
		{
			foreach (var pair in persons)
			{
				var person = pair.Value;
				person.Destroy(endGame);
			}

			persons.Clear();
			sentencedPersons.Clear();

			if (persistentData == null)
			{
				persistentData = new CharactersSaveModel();
				persistentData.PersonsData = new List<PersonData>();
			}

			// The list is cleared in place, so any other holder of the same save model sees it
			// emptied too.
			persistentData.PersonsData?.Clear();
			persistentData.SportsmenStorageLevel = 0;
		}

		/// <summary>
		/// Runs once per frame from LateUpdate; ids with no matching person are skipped. The
		/// person's data returned by Destroy is removed from the save list, and one save is
		/// scheduled after the whole batch.
		/// </summary>
		protected void CleanupSentenced()
		{
			if (sentencedPersons.Count > 0)
			{
				foreach (int personId in sentencedPersons)
				{
					Person person;
					if (!persons.TryGetValue(personId, out person)) continue;

					// Deselect character if selected
					if (selectedCharacterId == person.id)
					{
						// Deselection comes before Destroy so selection handlers still see a live
						// person.
						DeselectCharacterIfSelectedRequest(selectedCharacterId);
					}

					PersonData data = person.Destroy();
					persistentData.PersonsData.Remove(data);
					persons.Remove(personId);
				}
				sentencedPersons.Clear();
				ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			}
		}

		/// <summary>
		/// Each enum is picked by an index below its count of names. Example: if Gender has two
		/// names, Random.Range(0, 2) yields 0 or 1. A new three-slot bodyParts array means the head
		/// is left empty when generateHead is false.
		/// </summary>
		protected void RandomizeAppearance(ref PersonAppearance appearance, PersonAppearance.ViewType viewType, bool generateHead = true, bool strictViewType = false)
		{
			appearance.visibleMood = PersonAppearance.VisibleMood.Neutral;
			appearance.gender = (PersonAppearance.Gender)Random.Range(0, Enum.GetNames(typeof(PersonAppearance.Gender)).Length);
			appearance.race = (PersonAppearance.Race)Random.Range(0, Enum.GetNames(typeof(PersonAppearance.Race)).Length);
			appearance.bodyType = (PersonAppearance.BodyType)Random.Range(0, Enum.GetNames(typeof(PersonAppearance.BodyType)).Length);
			appearance.viewType = viewType;
			appearance.bodyParts = new PersonAppearance.BodyPart[3];

			RandomizeCostume(ref appearance, viewType, generateHead, strictViewType);
		}

		/// <summary>
		/// Mood is set to Mumbling, unlike the Neutral used for other persons; head and base
		/// clothes come from JuicerNPC costumes before the sport-club torso and legs replace the
		/// clothes.
		/// </summary>
		protected void RandomizeAppearanceForSportsman(ref PersonAppearance appearance, PersonAppearance.Gender gender,
			PersonAppearance.ViewType viewType, SportsmanType sportsmanType)
		{
			appearance.visibleMood = PersonAppearance.VisibleMood.Mumbling;
			appearance.gender = gender;
			appearance.race = (PersonAppearance.Race)Random.Range(0, Enum.GetNames(typeof(PersonAppearance.Race)).Length);
			appearance.viewType = viewType;
			appearance.bodyParts = new PersonAppearance.BodyPart[3];

			RandomizeCostume(ref appearance, PersonAppearance.ViewType.JuicerNPC);
			SelectCostumeForSportClub(ref appearance, sportsmanType);
		}

		/// <summary>
		/// Costumes must match gender and race (or allow any race), and either the exact view type
		/// or, when strictViewType is false, also costumes marked for any view type. If nothing
		/// matches, all three parts stay default.
		/// </summary>
		protected void RandomizeCostume(ref PersonAppearance appearance, PersonAppearance.ViewType viewType, bool generateHead = true, bool strictViewType = false)
		{
			PersonAppearance.BodyPart head = new PersonAppearance.BodyPart();
			PersonAppearance.BodyPart torso = new PersonAppearance.BodyPart();
			PersonAppearance.BodyPart legs = new PersonAppearance.BodyPart();

			var gender = appearance.gender;
			var race = appearance.race;

			var tempCostumeList = DataTables.instance.costumes.Where(costume => {
				if ((strictViewType ? costume.viewType == viewType : costume.anyViewType || costume.viewType == viewType) && costume.gender == gender)
				{
					return costume.anyRace || costume.race == race;
				}

				return false;
			}).ToArray();

			if (tempCostumeList.Length > 0)
			{
				if (generateHead)
				{
					Costume[] tempHeadItems = tempCostumeList.Where((costume) => costume.partType == PersonAppearance.BodyPart.PartType.Head).ToArray();
					if (tempHeadItems.Length > 0)
					{
						head.meshIdx = tempHeadItems.ElementAt(Random.Range(0, tempHeadItems.Length)).meshId;
					}
				}
				else if (appearance.bodyParts[0] != null)
				{
					head.meshIdx = appearance.bodyParts[0].meshIdx;
				}

				Costume[] tempTorsoItems = tempCostumeList.Where((costume) => costume.partType == PersonAppearance.BodyPart.PartType.Torso).ToArray();
				if (tempTorsoItems.Length > 0)
				{
					torso.clothesIdx = tempTorsoItems.ElementAt(Random.Range(0, tempTorsoItems.Length)).textureId;
				}

				Costume[] tempLegsItems = tempCostumeList.Where((costume) => costume.partType == PersonAppearance.BodyPart.PartType.Legs).ToArray();
				if (tempLegsItems.Length > 0)
				{
					legs.clothesIdx = tempLegsItems.ElementAt(Random.Range(0, tempLegsItems.Length)).textureId;
				}
			}

			// The three slots are always head, torso, legs in that order, and the array must
			// already have room for them.
			appearance.bodyParts[0] = head;
			appearance.bodyParts[1] = torso;
			appearance.bodyParts[2] = legs;
		}

		/// <summary>
		/// Requires bodyParts[1] and bodyParts[2] to exist; when a matching sport costume is
		/// missing an error is logged and that slot keeps its previous clothes.
		/// </summary>
		protected void SelectCostumeForSportClub(ref PersonAppearance appearance, SportsmanType sportsmanType)
		{
			var gender = appearance.gender;

			SportCostume torsoCostume = DataTables.instance.sportCostumes.FirstOrDefault(i =>
				i.sportsmanType == sportsmanType && i.gender == gender && i.bodyPart == PersonAppearance.BodyPart.PartType.Torso);

			SportCostume feetCostume = DataTables.instance.sportCostumes.FirstOrDefault(i =>
				i.sportsmanType == sportsmanType && i.gender == gender && i.bodyPart == PersonAppearance.BodyPart.PartType.Legs);

			if (torsoCostume != null)
			{
				appearance.bodyParts[1].clothesIdx = torsoCostume.costumeId;
			}
			else
			{
				Debug.LogErrorFormat("Can't find sport costume for {{sportsmanType={0}; gender={1}; bodyPart=Torso}}, skip setting appearance for this", sportsmanType, gender);
			}

			if (feetCostume != null)
			{
				appearance.bodyParts[2].clothesIdx = feetCostume.costumeId;
			}
			else
			{
				Debug.LogErrorFormat("Can't find sport costume for {{sportsmanType={0}; gender={1}; bodyPart=Legs}}, skip setting appearance for this", sportsmanType, gender);
			}
		}

		/// <summary>
		/// Costumes are found by TrainerH view type, body part and viewTypeIndex. Gender and race
		/// come only from the head costume, so when it is missing they keep whatever the passed
		/// appearance held.
		/// </summary>
		protected void SelectAppearanceForTrainer(ref PersonAppearance appearance, int viewTypeIndex)
		{
			appearance.visibleMood = PersonAppearance.VisibleMood.Neutral;
			appearance.bodyType = PersonAppearance.BodyType.Male;
			appearance.viewType = PersonAppearance.ViewType.TrainerH;
			appearance.bodyParts = new PersonAppearance.BodyPart[3];

			PersonAppearance.BodyPart head = new PersonAppearance.BodyPart();
			PersonAppearance.BodyPart torso = new PersonAppearance.BodyPart();
			PersonAppearance.BodyPart legs = new PersonAppearance.BodyPart();

			Costume headCostume = DataTables.instance.costumes.Where((costume) => costume.viewType == PersonAppearance.ViewType.TrainerH && costume.partType == PersonAppearance.BodyPart.PartType.Head && costume.viewTypeIndex == viewTypeIndex).FirstOrDefault();
			if (headCostume != null)
			{
				appearance.gender = headCostume.gender;
				appearance.race = headCostume.race;
				head.meshIdx = headCostume.meshId;
			}
			else
			{
				Debug.LogErrorFormat("Cannot customize head body part for a trainer with View Type Index: {0}.", viewTypeIndex);
			}

			Costume torsoCostume = DataTables.instance.costumes.Where((costume) => costume.viewType == PersonAppearance.ViewType.TrainerH && costume.partType == PersonAppearance.BodyPart.PartType.Torso && costume.viewTypeIndex == viewTypeIndex).FirstOrDefault();
			if (torsoCostume != null)
			{
				torso.clothesIdx = torsoCostume.textureId;
			}
			else
			{
				Debug.LogErrorFormat("Cannot customize torso body part for a trainer with View Type Index: {0}.", viewTypeIndex);
			}

			Costume legsCostume = DataTables.instance.costumes.Where((costume) => costume.viewType == PersonAppearance.ViewType.TrainerH && costume.partType == PersonAppearance.BodyPart.PartType.Legs && costume.viewTypeIndex == viewTypeIndex).FirstOrDefault();
			if (legsCostume != null)
			{
				legs.clothesIdx = legsCostume.textureId;
			}
			else
			{
				Debug.LogErrorFormat("Cannot customize legs body part for a trainer with View Type Index: {0}.", viewTypeIndex);
			}

			appearance.bodyParts[0] = head;
			appearance.bodyParts[1] = torso;
			appearance.bodyParts[2] = legs;
		}

		#region Event handlers

		/// <summary>
		/// Handlers below translate person objects to ids for epm. Calls made through a cast are
		/// skipped when epm is not of that presentation type; direct calls on epm expect it to be
		/// set.
		/// </summary>
		void OnSetSelectionEvent(Person person, bool selected, bool focus)
		{
			(epm as PresentationCharacterManagerGame)?.OnCharacterSelectionEvent(person.id, selected, focus);
			CharacterSelectionEvent?.Invoke(person.id, selected, focus);
		}

		void OnCharacterStateChangedEvent(Person person, PersonState oldState, PersonState newState)
		{
			(epm as PresentationCharacterManagerBase)?.OnCharacterStateChangedEvent(person.id, oldState, newState);
			// Re-raised as a public event so logic listeners can react to state changes by id.
			CharacterStateChangedEvent?.Invoke(person.id, oldState, newState);
		}

		void OnCharacterDeathEvent(int id)
		{
			epm?.DestroyCharacterRequest(id);
		}

		void OnCharacterEnteredRoomEvent(Person person)
		{
			(epm as PresentationCharacterManagerBase)?.OnCharacterEnteredRoomEvent(person.id);
		}

		void OnCharacterLeavingRoomEvent(Person person, bool kicked)
		{
			(epm as PresentationCharacterManagerBase)?.OnCharacterLeavingRoomEvent(person.id, kicked);
		}

		void OnCharacterTypeChangedEvent(Person person)
		{
			(epm as PresentationCharacterManagerBase)?.OnCharacterTypeChangedEvent(person.id, person);
		}

		/// <summary>
		/// Contains keeps each id queued once, even if a person is sentenced twice before
		/// LateUpdate.
		/// </summary>
		void OnCharacterSentencedEvent(Person person)
		{
			int id = person.id;
			if (!sentencedPersons.Contains(id)) sentencedPersons.Add(id);
		}
		
		void OnCharacterTransferEvent(Person person, RoomType newRoomName)
		{
			epm.TransferCharacterRequest(person.id, newRoomName);
		}

		void OnMoveCharacterEvent(Person person, Destination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onComplete)
		{
			epm.MoveCharacterRequest(person.id, destination, movementSettingsInfo, onComplete);
		}

		void OnStopCharacterEvent(Person person)
		{
			epm.StopCharacterRequest(person.id);
		}

		void OnTeleportCharacterEvent(Person person, Destination destination)
		{
			epm.TeleportCharacterRequest(person.id, destination);
		}
		
		void OnChangeCharacterMovementModeEvent(Person person, MovementMode mode)
		{
			epm.ChangeCharacterMovementModeRequest(person.id, mode);
		}

		void OnCharacterSchedulePendingExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, TimeSpan duration)
		{
			(epm as PresentationCharacterManagerGame)?.OnCharacterSchedulePendingExerciseEvent(person.id, equipment.id, exercise.id, initiator, duration);
		}

		void OnCharacterSwitchPendingExerciseEvent(Person person, Exercise exercise, TimeSpan duration)
		{
			(epm as PresentationCharacterManagerGame)?.OnCharacterSwitchPendingExerciseEvent(person.id, exercise.id, duration);
		}

		void OnCharacterCancelPendingExerciseEvent(Person person, Equipment equipment)
		{
			(epm as PresentationCharacterManagerGame)?.OnCharacterCancelPendingExerciseEvent(person.id, equipment.id);
		}

		void OnCharacterStartExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
		{
			epm.StartExerciseRequest(person.id, equipment.id, exercise.tier, exercise.characterAnimation, initiator, duration, flags, speed);
			// Analytics are sent only for exercises without the Restored flag, so an exercise
			// resumed with that flag is not logged as a new start.
			if ((flags & ExerciseFlags.Restored) == 0) Analytics.DetailedGameEvent("Start Exercise", new GameEventParam("Equipment Name", equipment.estateType.locNameId), new GameEventParam("Exercise Name", exercise.locNameId));
		}

		void OnCharacterSwitchExerciseEvent(Person person, Exercise exercise, float speed)
		{
			epm.SwitchExerciseRequest(person.id, exercise.tier, exercise.characterAnimation, speed);
			Analytics.DetailedGameEvent("Switch Exercise", new GameEventParam("Exercise Name", exercise.locNameId));
		}
		
		void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
		{
			// Equipment may be absent at exercise end; -1 is then passed as its id.
			epm.EndExerciseRequest(person.id, equipment?.id ?? -1, exercise, initiator, flags);
		}

		void OnPlayEmoteAnimationEvent(Person person, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete)
		{
			epm.PlayEmoteAnimationRequest(person.id, animationId, loopCount, rotateTowardsCamera, onComplete);
		}

		void OnCharacterLookAtEvent(Person person, Destination lookAtDestination, Action onComplete)
		{
			epm.PersonLookAtRequest(person.id, lookAtDestination, onComplete);
		}

		void OnCharacterRefusedExerciseEvent(Person person, Equipment equipment, Exercise exercise)
		{
			(epm as PresentationCharacterManagerGame)?.OnCharacterRefusedExerciseEvent(person.id, equipment.id, exercise.id);
		}

		void OnCharacterReadyToSkipExerciseEvent(Person person, Equipment equipment, Exercise exercise)
		{
			// No skip offer is shown for trainer clients or when the person's TimeLeft is 5 or
			// less. Example: TimeLeft 4.2 returns early; TimeLeft 30 reaches epm.
			if (person is PersonTrainerClient || person.TimeLeft <= 5f)
			{
				return;
			}

			(epm as PresentationCharacterManagerGame)?.OnCharacterReadyToSkipExerciseEvent(person.id, equipment.id, exercise.id);
		}

		void OnCharacterAppearanceChangedEvent(Person person)
		{
			(epm as PresentationCharacterManagerBase)?.OnCharacterAppearanceChangedEvent(person.id);
		}

		void OnSportsmanTypeChangedEvent(PersonSportsman sportsman, SportsmanType newSportsmanType)
		{
			SportsmanTypeChangedEvent?.Invoke(sportsman.id, newSportsmanType);
		}

		void OnCharacterLevelUpEvent(Person person, int newLevel)
		{
			(epm as PresentationCharacterManagerGame)?.OnCharacterLevelUpEvent(person.id, newLevel);
		}
		#endregion
		
		/// <summary>
		/// Parameterless overload with an empty base body; subclasses may override it.
		/// </summary>
		public virtual void DeselectCharacterIfSelectedRequest()
		{
		}
	}
}

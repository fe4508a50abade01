/*
 * Runs sportsman training on equipment: it finds the exercises for an equipment type, checks
 * resources and eligible sportsmen, picks a sportsman, starts the exercise, and spends one
 * resource unit. It can also buy a new sportsman directly with money. From PreStart until CleanUp
 * it listens to the static exercise-ended event and raises OnExerciseFinish when the person is a
 * sportsman, which LogicSportsmen uses to refresh its view.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Debug = GalraLio.Debug;

using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Sport;

using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Storables;





using GalraLio.MyGym.Presentation.Facades;






namespace GalraLio.MyGym.Logic.Facades
{
	public class SportsmanTrainingLogic : LogicComponent<SportsmanTrainingPresenter, SportsmanTrainingLogic>
	{
		[Inject] public IRoomManager RoomManager {get;set;}
		[Inject] public IPlayerProfileManager PlayerProfile {get;set;}

		//Sport Agency
		[Inject] public LogicSportAgency LogicSportAgency { get; set;}
		[Inject] public LogicSportsmen LogicSportsmen { get; set;}
		[Inject] public IEquipmentManager EquipmentManager { get; set; }
		[Inject] public IStorage Storage { get; set; }

		/// <summary>
		/// Raised with no arguments each time a sportsman ends an exercise.
		/// </summary>
		public event Action OnExerciseFinish;

		protected override void	PreStart()
		{
			base.PreStart();

			Core.EventSystem.StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event += OnCharacterEndedExerciseEvent;
		}

		protected override void CleanUp()
		{
			base.CleanUp();

			Core.EventSystem.StaticEvent<CharacterEndedExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>.Event -= OnCharacterEndedExerciseEvent;
		}

		public List<SportExercise> GetExercisesForEquip(int estateEquipId)
		{
			// Filters the exercise table by equipment id and returns an empty list when none
			// match.
			return DataTables.instance.sportExercises.Where(e => e.equipmentId == estateEquipId).ToList();
		}

		public bool HasResourcesForExercise(SportExercise exercise)
		{
			// True only when at least one unit of the needed resource is stored and at least one
			// sportsman of the source type, in any room, is Entering, Idle or ExerciseComplete.
			int hasResources = Storage.GetResourcesCount(exercise.needResource);
			var canTrain = LogicSportsmen.GetSportsmanCount(exercise.trainFrom, states: new[] {
				PersonState.Entering, PersonState.Idle, PersonState.ExerciseComplete
			}) > 0;
			return canTrain && hasResources > 0;
		}

		// needResource, needResourceLevel was considered at presentation layer
		public bool Train(SportExercise sportExercise, int equipmentId, int preferedCharacterId, bool noResourceSpending = false)
		{
			PersonSportsman sportman = null;
			if (PersonData.InvalidId != preferedCharacterId)
			{
				sportman = LogicSportsmen.GetMember(preferedCharacterId);
				if (null != sportman)
				{
					if ((Person.IdleType.Idle != sportman.idleType) || (sportman.sportsmanType != sportExercise.trainFrom))
						sportman = null;
				}
			}
			if (null == sportman)
			{
				sportman = LogicSportsmen.GetSportsman(
					sportExercise.trainFrom,
					RoomManager.ActiveRoom.Type,
					states: new[] {
						PersonState.Entering,
						PersonState.Idle,
						PersonState.ExerciseComplete
					});
			}
			if (sportman == null)
			{
				Debug.LogErrorFormat("No suitable sportman found! SportType: {0}, Room: {1}, State(s): {2}.",
					sportExercise.trainFrom,
					RoomManager.ActiveRoom,
					new [] { PersonState.Entering, PersonState.Idle, PersonState.ExerciseComplete });
				return false;
			}

			EstateType estateType;
			if (!DataTables.instance.estateTypes.TryGetValue(sportExercise.equipmentId, out estateType))
			{
				Debug.LogErrorFormat("No suitable Estate Type found! Sport Exercise id: {0}, Estate Type ID: {1}.",
					sportExercise.id, sportExercise.equipmentId);
				return false;
			}

			// The tier indexes estateType.exercises, so it must lie between 0 and Count - 1.
			if (sportExercise.exerciseTier < 0 || sportExercise.exerciseTier >= estateType.exercises.Count())
			{
				Debug.LogErrorFormat("Wrong exercise tier! Sport Exercise id: {0}, Exercise Tier: {1}.",
					sportExercise.id, sportExercise.exerciseTier);
				return false;
			}

			Exercise exercise = estateType.exercises[sportExercise.exerciseTier];

			Equipment equipment;
			EquipmentManager.Equipments.TryGetValue(equipmentId, out equipment);
			// When the lookup misses, TryGetValue leaves equipment null, and that case is rejected
			// here along with busy equipment or equipment of another estate type.
			if (null == equipment || equipment.state != EquipmentState.Idle || equipment.estateType.id != estateType.id)
			{
				Debug.LogErrorFormat("Cannot find suitable equipment! Estate Type ID: {0}, Room: {1}.", sportExercise.equipmentId, RoomManager.ActiveRoom);
				return false;
			}
			if (!noResourceSpending && !HasResourcesForExercise(sportExercise))
			{
				Debug.LogErrorFormat("Haven't resources but try to train exercise {0}.", sportExercise.id);
				return false;
			}

			// The resource is spent only after the sportsman accepts the equipment, one unit per
			// exercise, and nothing is spent when noResourceSpending is set.
			if (sportman.TryToUseEquipment(equipment, exercise, sportExercise))
			{
				if (!noResourceSpending)
				{
					// The spend itself carries an empty spending info; the training label is sent
					// by the dispatch on the next line.
					if (Storage.SpendResource(sportExercise.needResource, new SpendingInfo(string.Empty, string.Empty), 1))
					{
						UserSpentSomething.Dispatch("SportResource", 1, new SpendingInfo("Training", sportExercise.sportLocNameId));
					}
					else
					{
						Debug.LogErrorFormat("Failed to spend resource for training sportsmen: {0}", sportExercise.needResource);
						return false;
					}
				}

				return true;
			}
			else
			{
				Debug.LogError("Sportsman refused to use equipment!");
			}

			return false;
		}

		public bool QuickPurchaseSportsmen(Cost sportsmenCost, SportExercise exercise)
		{
			// Charges the given cost first, then creates a male sportsman of the exercise's source
			// type in the quick spawn zone, and returns true when the new id is valid.
			if (this.PlayerProfile.SpendMoney(sportsmenCost.ToItemPrice(), new SpendingInfo("Sportsmen", "exercise purchase")))
			{
				int sportsmanId = this.LogicSportsmen.CreateSportsman(exercise.trainFrom, PersonAppearance.Gender.Male, new SpendingInfo("BuyWithBucks", exercise.trainFrom.ToString()), spawnZoneName: "sportsman_spawn_quick");
				return PersonData.InvalidId != sportsmanId;
			}
			return false;
		}

		private void OnCharacterEndedExerciseEvent (Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
		{
			// Exercise ends of persons other than sportsmen are ignored.
			if (person is PersonSportsman)
			{
				OnExerciseFinish?.Invoke();
			}
		}
	}
}

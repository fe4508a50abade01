/*
 * Manages the sport club's sportsmen on the logic side by delegating to PersonManager to create,
 * convert, remove, count and select them. It also tracks a capacity level that indexes the
 * sportsmenStorageCapacity data table. That level is stored on PersonManager, and raising it is
 * paid for with four kinds of resources read from the next table row. Subscribe attaches to the
 * training logic's exercise-finish event, and Start attaches to the cannot-transfer event and
 * resolves the sport club room name; CleanUp detaches both. Most mutating calls end by asking epm
 * to update the HUD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Debug = GalraLio.Debug;

using GalraLio.MyGym.Core;

using GalraLio.MyGym.Core.Analytics;

using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;

using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;






using GalraLio.MyGym.Presentation.Facades;

namespace GalraLio.MyGym.Logic.Facades
{
	public class LogicSportsmen : LogicComponent<PresentationSportsmen, LogicSportsmen>
	{
		/// <summary>
		/// One result row of GetSportsmenTypes: how many sportsmen share a training flag and a
		/// current-or-next type.
		/// </summary>
		public struct SportsmenSelection {
			public bool isTraining;
			public SportsmanType sportsmanType;
			public int count;
		}
		[Inject] public IPlayerProfileManager PlayerProfile {get;set;}
		[Inject] public IPersonManager PersonManager {get;set;}
		[Inject] public IRoomManager RoomManager {get;set;}

		public IEnumerable<PersonSportsman> members
		{
			get { return PersonManager.GetSportsmen(); }
		}

		/// <summary>
		/// Formats active count over capacity, where active excludes Sentenced and Leaving; for
		/// example 7 active with capacity 10 gives "7/10".
		/// </summary>
		public string countRatio
		{
			get { return ActualSportsmenCount() + "/" + GetSportsmenCapacity(); }
		}

		public Cost expandCost
		{
			get { return GetExpandCost(); }
		}

		/// <summary>
		/// Filled in Start from the sport club room type; while it is null, CanUseMyFeature reports
		/// AvailableForUnlock.
		/// </summary>
		private string roomName;

		public int nextCapacity
		{
			get { return GetNextCapacity(); }
		}

		private SportsmenStorageCapacity[] tableCapacity
		{
			get { return DataTables.instance.sportsmenStorageCapacity; }
		}

		/// <summary>
		/// Row index into tableCapacity; it is read from and written to PersonManager rather than
		/// kept on this class.
		/// </summary>
		private int level
		{
			get { return PersonManager.sportsmenCapacityLevel; }
			set { PersonManager.sportsmenCapacityLevel = value; }
		}

		// Sport Character Page
		public int selectedCharacter { get { return this.PersonManager.selectedCharacterId; } }

		public string RoomName { get { return this.roomName; } }

		/// <summary>
		/// The checks run in order: no room name gives AvailableForUnlock; a room expanded at least
		/// once gives CanUse; an active skip gives Pending; otherwise the player level is compared
		/// with the next expand level.
		/// </summary>
		public CanUseFeatureResult CanUseMyFeature
		{
			get
			{
				if (this.roomName == null)
				{
					return new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock);
				}

				var roomSportClub = this.RoomManager.Get<SportClubRoom>();
				if (0 != roomSportClub.ExpandLevel)
				{
					return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);
				}

				var skippable = roomSportClub.Skippable;
				// A skippable in any mode other than None means the unlock is already under way.
				if (null != skippable && SkipMode.None != skippable.SkipMode)
				{
					return new CanUseFeatureResult(CanUseFeatureResult.ResultType.Pending);
				}

				var needLevel = roomSportClub.GetNextExpandLevel();
				return this.PlayerProfile.level >= needLevel
					? new CanUseFeatureResult(CanUseFeatureResult.ResultType.AvailableForUnlock)
					: new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel, needLevel);
			}
		}

		public bool acceptsTransfers
		{
			get
			{
				// Members that are Leaving or Sentenced are subtracted because they no longer take
				// a slot. For example, capacity 10 with 10 members of whom 1 is leaving gives 10 >
				// 9, so a transfer is accepted.
				int countLeaving = GetSportsmanCount(null, null, PersonState.Leaving, PersonState.Sentenced);
				return GetSportsmenCapacity() > members.Count() - countLeaving;
			}
		}

		protected override void Subscribe(PresentationSportsmen presenter)
		{
			// The training logic may be missing from Binder, so the handler is attached only when
			// it exists; CleanUp repeats the same check before detaching.
			var logicTraining = Binder.GetInstance<SportsmanTrainingLogic>();
			if (null != logicTraining)
			{
				logicTraining.OnExerciseFinish += OnExerciseFinish;
			}
		}

		protected override void Start()
		{
			Core.EventSystem.StaticEvent<CharacterCannotTransferEvent.Delegate, Person, string, Type>.Event += OnCharacterCannotTransferEvent;
			roomName = RoomManager.GetRoomNameOfType(RoomType.SportClub);
		}

		protected override void CleanUp()
		{
			SportsmanTrainingLogic logicTraining = Binder.GetInstance<SportsmanTrainingLogic>();
			if (null != logicTraining)
			{
				logicTraining.OnExerciseFinish -= OnExerciseFinish;
			}
			Core.EventSystem.StaticEvent<CharacterCannotTransferEvent.Delegate, Person, string, Type>.Event -= OnCharacterCannotTransferEvent;
		}

		/// <summary>
		/// Dispatches a gain of one sportsman with the given spending info, creates the sportsman
		/// with immediate fast entrance into the sport club, and returns the new person id.
		/// </summary>
		public int CreateSportsman(SportsmanType sportsmanType, PersonAppearance.Gender gender, SpendingInfo info, string name = null, string spawnZoneName = null)
		{
			UserGainedSomething.Dispatch("Sportsmen", 1, info, false);

			var person = PersonManager.CreateSportsman(RoomType.SportClub, Person.EntranceMode.ImmediateEntranceFast, sportsmanType, gender, name, spawnZoneName);
			epm.UpdateHUD();
			return person.id;
		}

		/// <summary>
		/// Unlike the overload above, this one takes a full appearance and dispatches no gain
		/// event.
		/// </summary>
		public int CreateSportsman(SportsmanType sportsmanType, PersonAppearance appearance, string name = null, string spawnZoneName = null)
		{
			var person = PersonManager.CreateSportsman(RoomType.SportClub, Person.EntranceMode.ImmediateEntranceFast, sportsmanType, appearance, name, spawnZoneName);
			epm.UpdateHUD();
			return person.id;
		}

		/// <summary>
		/// Transform visitor to sportsman
		/// </summary>
		/// <param name="visitor">Visitor</param>
		/// <param name="sportsmanType"></param>
		/// <returns>founded sportsman</returns>
		public PersonSportsman BecameSportsman(PersonVisitor visitor, SportsmanType sportsmanType)
		{
			// Returns null without converting the visitor when no capacity slot is free.
			if (!acceptsTransfers)
				return null;

			var person = PersonManager.BecameSportsman(visitor, sportsmanType, RoomType.SportClub, Person.EntranceMode.ImmediateEntranceFast);
			epm.UpdateHUD();
			return person;
		}

		public void RemoveSportsmen(SportsmanType sportsmanType, int count, SpendingInfo info)
		{
			var removed = PersonManager.RemoveSportsmen(sportsmanType, count);
			// Reports the count that PersonManager returns as removed, not the requested count.
			UserSpentSomething.Dispatch("Sportsmen", removed, info);
			epm.UpdateHUD();
		}

		public PersonSportsman GetMember(int id)
		{
			return PersonManager.GetPerson(id) as PersonSportsman;
		}

		public int GetSportsmanCount(SportsmanType? sportsmanType, string roomName = null, params PersonState[] states)
		{
			return PersonManager.GetSportsmanCount(sportsmanType, roomName, states);
		}

		public List<SportsmenSelection> GetSportsmenTypes(bool includeTraining = true)
		{
			// Excludes Sentenced, Leaving and InQueue members, and also training members unless
			// includeTraining is set. The rest are grouped first by training flag and then by
			// type. For example, 2 training and 3 idle members of type A give two rows: (true, A,
			// 2) and (false, A, 3).
			return members.Where(m => m.state != PersonState.Sentenced && m.state != PersonState.Leaving && m.state != PersonState.InQueue && (includeTraining || !m.isTraining)).Select(m => new {
				isTraining = m.isTraining,
				type = m.currentOrNextSportsmanType
			}).GroupBy(m => m.isTraining).SelectMany(grouping => grouping.GroupBy(m => m.type).Select(p => new SportsmenSelection() {
				isTraining = grouping.Key,
				sportsmanType = p.Key,
				count = p.Count()
			})).ToList();
		}

		/// <summary>
		/// Get the sportsman
		/// </summary>
		/// <param name="sportsmanType"> type of sportsman, null for any</param>
		/// <param name="states">sportsman must have one of this states</param>
		/// <returns>found sportman</returns>
		public PersonSportsman GetSportsman(SportsmanType? sportsmanType, RoomType roomName = RoomType.AnyRoom, params PersonState[] states)
		{
			return PersonManager.GetSportsman(sportsmanType, roomName, states);
		}

		public int GetSportsmenCapacity()
		{
			// A stored level past the end of the table is clamped to the last row and written
			// back. For example, with 5 rows a level of 7 becomes 4.
			if (level >= tableCapacity.Length)
			{
				level = tableCapacity.Length - 1;
			}
			return tableCapacity [level].capacity;
		}

		public bool CanExpand()
		{
			// Expanding needs the sport club room to be expanded at least once and another row to
			// exist after the current level.
			return RoomManager.Get<SportClubRoom>().ExpandLevel > 0 && level + 1 < tableCapacity.Length;
		}

		private void OnCharacterCannotTransferEvent(Person person, string newRoom, Type newPersonType)
		{
			// Warns only when a visitor failed to become a sportsman for this sport club's room.
			if ((person as PersonVisitor) != null && newRoom == roomName && newPersonType == typeof(PersonSportsman))
			{
				epm.WarnSportRoomFull();
			}
		}

		private void OnExerciseFinish()
		{
			// Uses the null-conditional operator, so nothing is refreshed when epm is null.
			epm?.UpdateView();
		}

		private Cost GetExpandCost()
		{
			// Reads the row after the current level; callers must make sure it exists, which
			// CanExpand checks.
			SportsmenStorageCapacity nextLevel = tableCapacity[level + 1];

			Cost cost = new Cost { type = Cost.CostType.ResourcesOnly };
			// The four resource amounts of the row map, in order, to Saw, ProductionHelmet, Ink
			// and Hammer.
			cost.AddResource(Storables.Storable.OfType<Storables.Saw>(), nextLevel.resource_1);
			cost.AddResource(Storables.Storable.OfType<Storables.ProductionHelmet>(), nextLevel.resource_2);
			cost.AddResource(Storables.Storable.OfType<Storables.Ink>(), nextLevel.resource_3);
			cost.AddResource(Storables.Storable.OfType<Storables.Hammer>(), nextLevel.resource_4);
			return cost;
		}


		private int GetNextCapacity()
		{
			if (level + 1 < tableCapacity.Length)
			{
				return tableCapacity [level + 1].capacity;
			}
			// Returns -1 when the current level is already the last row.
			return -1;
		}

		public void ShowExpandMembersLimit()
		{
			epm.ShowExpandMembersLimit();
		}

		public void BuyNextExpand()
		{
			if (CanExpand())
			{
				int createPrice;
				// The spending info is tagged with the target level, so going from level 2 gives
				// "expand_3".
				bool spendSuccess = PlayerProfile.SpendMoney(
					expandCost.ToItemPrice(),
					new SpendingInfo("Expand Bench", "expand_" + (level + 1)),
					out createPrice, true);
				if (spendSuccess)
				{
					// The level is raised only after the money is spent successfully, and the
					// analytics event reports the new level.
					level += 1;

					Analytics.GameEvent("SportBench Expand",
						new GameEventParam("Level", PlayerProfile.level),
						new GameEventParam("Expand level", level)
					);
				}
			}
			else
			{
				Debug.LogError("LogicSportsmen::BuyNextExpand : can't expand");
			}
			// The window is hidden and the HUD refreshed in every case, including failure.
			epm.HideExpandWindow();
			epm.UpdateHUD();
		}

		private int ActualSportsmenCount()
		{
			return members.Count(item => item.state != PersonState.Sentenced && item.state != PersonState.Leaving);
		}

		/// <summary>
		/// Walks the members that match the type and training flag, selects the one at the
		/// zero-based index, and returns its one-based position. Past the last match it wraps to
		/// the first and returns 1, and it returns 0 when nothing matches. For example, with 3
		/// matches, index 1 selects the second and returns 2, while index 3 selects the first and
		/// returns 1.
		/// </summary>
		public int SelectNextSportsman(SportsmanType type, int index, bool isTraining)
		{
			int counter = 0;
			PersonSportsman firstInstance = null;
			foreach (PersonSportsman member in members)
			{
				if (member.currentOrNextSportsmanType == type && member.isTraining == isTraining)
				{
					if (counter == 0)
					{
						firstInstance = member;
					}

					if (counter >= index)
					{
						this.PersonManager.SelectCharacterRequest(member.id);
						return counter + 1;
					}
					counter++;
				}
			}

			if (firstInstance != null)
			{
				this.PersonManager.SelectCharacterRequest(firstInstance.id);
				return 1;
			}

			return 0;
		}

		public bool IsSportsmensId(int id)
		{
			return members.Any(s => s.id == id);
		}

		/// <summary>
		/// Converts the table's coin price into bucks through CurrencyExchange. For an unknown type
		/// it logs an error and returns the cost with no value set.
		/// </summary>
		public static Cost GetSportsmanCost(SportsmanType type)
		{
			var result = new Cost { type = Cost.CostType.BucksOnly };
			if (DataTables.instance.sportsmen.ContainsKey(type))
			{
				var coins = DataTables.instance.sportsmen[type].coins;
				result.value = CurrencyExchange.CoinsToFitBucks (coins);
			}
			else
			{
				Debug.LogError("IMPOSSIBRU: wrong sportsman type");
			}
			return result;
		}

		/// <summary>
		/// Adds the table's bucks price for each entry directly, with no coin conversion, so a
		/// repeated type is counted each time. Unknown types are logged and skipped.
		/// </summary>
		public static Cost GetSportsmanCost(SportsmanCostUnit[] members)
		{
			var result = new Cost { type = Cost.CostType.BucksOnly };
			foreach(SportsmanCostUnit pair in members)
			{
				if (DataTables.instance.sportsmen.ContainsKey(pair.sportsmanType))
				{
					var bucks = DataTables.instance.sportsmen[pair.sportsmanType].bucks;
					result.value += bucks;
				}
				else
				{
					Debug.LogError("IMPOSSIBRU: wrong sportsman type");
				}
			}
			return result;
		}
	}

}

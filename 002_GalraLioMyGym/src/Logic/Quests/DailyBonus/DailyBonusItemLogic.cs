/*
 * Keeps a 28-slot daily bonus calendar whose rewards come from data-table rows for the highest
 * level tier the player has reached, and tracks which day is current. The calendar is built when
 * the player first reaches a tier, when a load fails or is skipped, when saved slots are missing
 * or all claimed, and it is refilled whenever the day number wraps. Unlock grants the current
 * day's reward if storage can hold it, marks the slot claimed and sets acceptedByUser. Closing the
 * window after that advances the day, and a new-day signal clears the flag so IsAvailable turns
 * true again. Persistence runs through IPersistent: OnPreLoad blanks the model, Deserialize
 * replaces it, and OnPostLoad checks the slots and sets dayNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Quests.DailyBonus
{
	/// <summary>
	/// One calendar slot: the reward drawn for that day and whether it was claimed.
	/// </summary>
	public class DailyBonusItemLogicNew
	{
		public DailyBonusItemDataNew data;

		public DailyBonusItemLogicNew()
		{
			data = new DailyBonusItemDataNew();
		}

		public void Generate(DailyBonusDay day)
		{
			// UpdateData calls this only after IsAvailableByLevel passes, so the null that GetDay
			// returns for no tier does not reach here.
			var box = day.randomBox.randomReward;
			data.reward = box.reward;
			data.claimed = false;
		}

		public void Claim()
		{
			data.claimed = true;
		}
	}

	public class DailyBonusLogic : BaseLogicNested, IPersistent<DailyBonusSaveModel>, IPersistent
	{
		public const int cSuperBonusPeriod = 7;
		/// <summary>
		/// GetDay indexes a level's rows by slot index, so every level in the table needs at least
		/// this many day rows.
		/// </summary>
		private static readonly int itemsSize = 28;
		private static readonly int daysCount = 28;

		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }

		[Inject]
		public SaveRequested SaveRequested { get; set; }

		[Inject]
		public IAnalytics Analytics { get; set; }

		[Inject]
		public NewDayStarted NewDayStarted { get; set; }

		[Inject]
		public NextDayDetector NextDayDetector { get; set; }

        [Inject]
        public IStorage Storage { get; set; }

		[Inject]
		public GameStarted GameStarted { get; set; }

		public DailyBonusItemLogicNew[] items { get { return persistentData.items; } }
		public int currentDay { get { return persistentData.data.dayNumber; } }
		public bool accepedByUser { get { return persistentData.data.acceptedByUser; } }

		public Presentation.Quests.PresentationDailyBonus presenter;

		/// <summary>
		/// Set when post-load rebuilds the calendar; the next OnNewDay then returns without
		/// clearing acceptedByUser or saving.
		/// </summary>
		private bool isFirstTime;
		private DailyBonusSaveModel persistentData;

		public Priority LoadPriority
		{
			get { return Priority.High; }
		}

		public DailyBonusLogic()
		{
			// Subscribes in the constructor; Destroy removes this handler.
			StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;
		}

		public void Start()
		{
			// Also queues OnLevelUp with the current level for when the game starts.
			NewDayStarted.AddListener(OnNewDay);
			// A first run's skipped load comes before the player's level is known: the calendar is made once the game starts.
			GameStarted.AddOnce(isInitialSave => OnLevelUp(PlayerProfile.level));
		}

		public void Destroy()
		{
			NewDayStarted.RemoveListener(OnNewDay);
			StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
		}

		private void UpdateData()
		{
			// Below the first tier nothing is filled, so the slots Generate allocates stay null.
			if (!IsAvailableByLevel())
			{
				return;
			}
			for (var i = 0; i < items.Length; i++)
			{
				var day = GetDay(i);

				items[i] = new DailyBonusItemLogicNew();
				// Slot i takes the i-th row, ordered by dayIdx, of the current tier.
				items[i].Generate(day);
			}
		}

		private void Generate()
		{
			persistentData.data = new DailyBonusDataNew();
			persistentData.items = new DailyBonusItemLogicNew[itemsSize];
			UpdateData();
		}

		private DailyBonusDay GetDay(int index_)
		{
			// The rows are filtered and sorted again on every call.
			var level = GetNearestLevel();
			if (level == -1)
				return null;

			var days = DataTables.instance.dailyBonusDays
				.Where(day => day.level == level)
				.OrderBy(day => day.dayIdx)
				.ToArray();

			return days[index_];
		}

		private int[] levelsList;
		/// <summary>
		/// Builds the sorted distinct tier levels once and returns the highest one not above the
		/// player's level, or -1. Example: tiers 5, 10, 20 and player level 12 give 10, while level
		/// 3 gives -1.
		/// </summary>
		private int GetNearestLevel()
		{
			if (levelsList == null)
			{
				var levelsChecker = new Dictionary<int, int>();
				foreach (var day in DataTables.instance.dailyBonusDays)
				{
					if (!levelsChecker.ContainsKey(day.level))
					{
						levelsChecker.Add(day.level, 0);
					}
				}
				levelsList = levelsChecker.Keys.ToArray();
				Array.Sort(levelsList);
			}

			var preLvl = -1;
			foreach (var level in levelsList)
			{
				if (level > PlayerProfile.level)
					return preLvl;
				preLvl = level;
			}
			return preLvl;
		}

		private bool InterruptBecauseOfFullStorage(int idx)
		{
			// Returns true to stop Unlock, either for an out-of-range index or when storage can't
			// take all the resources, in which case StorageIsFull(true) is sent.
			if (idx < 0 || idx >= items.Length)
			{
				Debug.LogError("DailyBonusLogic::Unlock : wrong idx");
				return true;
			}

			var item = items[idx];
			var resources = item.data.reward.resources;
		    if (Storage.CanAcceptResourcesCompletely(resources))
		        return false;

		    StaticEvent<StorageIsFull.Delegate, bool>.Send(true);
		    return true;
		}

		public void Unlock(int idx)
		{
			if (InterruptBecauseOfFullStorage(idx))
				return;
			// Runs after the storage check, so a full storage is reported even for a slot that
			// isn't today's.
			if (idx != currentDay)
				return;
			var item = items[idx];
			if (item.data.claimed)
				return;
			// The reward is granted before the slot is marked claimed. For analytics,
			// resource-only rewards are labelled by resource id and other rewards by type name.
			PlayerProfile.AddPriceAsReward(item.data.reward.ToItemPrice(), new SpendingInfo("DailyBonus", "Reward"), true, true);
				Analytics.GameEvent(
					"DailyBonusComplete",
					new GameEventParam("Level", PlayerProfile.level),
					new GameEventParam("Reward",
						item.data.reward.type == Data.Cost.CostType.ResourcesOnly
							? item.data.reward.resourceType.Id
							: item.data.reward.type.ToString()),
					new GameEventParam("Amount", item.data.reward.GetAllAmount()));

			item.Claim();
			StaticEvent<DailyBonusClaimed.Delegate>.Send();
			// Keeps IsAvailable false until the next day and lets OnCloseByUserClick advance the
			// day.
			persistentData.data.acceptedByUser = true;
		}


        private void OnNewDay(int days)
		{
			if (isFirstTime)
			{
				isFirstTime = false;
				return;
			}

			// A missing model is rebuilt before the flag is cleared. The presenter field must be
			// set before a new day fires.
			if (persistentData?.data == null)
			{
				Generate();
			}
			persistentData.data.acceptedByUser = false;
			presenter.UpdateHUD();
			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}

		private void SetNextDay(int days_ = 1)
		{
			var day = persistentData.data.dayNumber;
			day += days_;
			// Example: day 27 plus 1 is 28, which wraps to 0 and refills every slot with fresh
			// rewards.
			if (day >= daysCount)
			{
				day = 0;
				UpdateData();
			}
			persistentData.data.dayNumber = day;
			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}

		private bool wasAvailable = false;
		private void OnLevelUp(int level)
		{
			// Generates only on the first move into availability. Later level-ups into a higher
			// tier reach the slots the next time UpdateData runs.
			if (!wasAvailable && IsAvailableByLevel())
			{
				Generate();
				wasAvailable = true;
			}
		}

		public void OnCloseByUserClick()
		{
			// Saves first, then SetNextDay saves again after changing the day.
			if (persistentData.data.acceptedByUser)
			{
				SaveRequested.Dispatch(SaveType.OnThisFrame);
				StaticEvent<GetDailyBonus.Delegate>.Send();
				SetNextDay();
			}
		}

		public bool IsAvailableByLevel()
		{
			return GetNearestLevel() != -1;
		}

		public bool IsAvailable()
		{
			if (!IsAvailableByLevel())
				return false;
			return !persistentData.data.acceptedByUser;
		}

		void IPersistent.InitDefaultData()
		{
			persistentData = new DailyBonusSaveModel();
		}

		bool IPersistent<DailyBonusSaveModel>.Deserialize(DailyBonusSaveModel obj)
		{
			persistentData = obj;
			return true;
		}

		DailyBonusSaveModel IPersistent<DailyBonusSaveModel>.Serialize()
		{
			return persistentData;
		}

		void IPersistent.OnPreLoad()
		{
			if (persistentData == null)
			{
				// Resets to an empty model; a successful Deserialize replaces it all, and a failed
				// load rebuilds it in OnLoaded.
				persistentData = new DailyBonusSaveModel();
			}
			persistentData.data = new DailyBonusDataNew();
			persistentData.items = new DailyBonusItemLogicNew[itemsSize];
		}

		void IPersistent.OnLoaded(bool success)
		{
			if (!success)
			{
				Generate();
			}
		}

		void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			NextDayDetector.OnPostLoad(timePassedSinceSave);
			
			// Seeding this keeps a later OnLevelUp from regenerating a calendar that was loaded.
			wasAvailable = IsAvailableByLevel();
			if (!IsAvailableByLevel())
				return;
			if (persistentData.items != null)
			{
				for (var i = 0; i < persistentData.items.Length; i++)
				{
					// A single empty slot rebuilds the whole calendar.
					if (persistentData.items[i]?.data == null)
					{
						isFirstTime = true;
						Generate();
						return;
					}
				}
			}
			else
			{
				isFirstTime = true;
				Generate();
			}

			// claimedIdx ends as the index of the first unclaimed slot. With slots 0 to 2 claimed,
			// the day becomes 3; after a rebuild it is 0.
			var claimedIdx = -1;
			for (var i = 0; i < persistentData.items.Length; i++)
			{
				if (!persistentData.items[i].data.claimed)
				{
					claimedIdx = i;
					break;
				}
			}

			if (claimedIdx < 0)
			{
				// Every slot claimed: a fresh calendar is built.
				Generate();
			}
			else
			{
				persistentData.data.dayNumber = claimedIdx;
			}
		}

		void IPersistent.OnLoadSkipped()
		{
			Generate();
		}
	}
}

/*
 * Keeps the player's rank achievements: it builds one task per achievements-table row at the
 * current rank and advances those tasks from static game events. It also moves to the next rank
 * once every task is claimed. Handlers subscribed in PreStart feed the Increment helpers, which
 * advance step counts on matching tasks. Each task calls OnComplete, which logs analytics, reports
 * the achievement to social networks and dispatches AchievementComplete. Claiming through OnClaim
 * pays a FitBucks reward and can trigger GoNextRank, which clears tasks, raises data.currentRank
 * and rebuilds the tasks. The save model in data holds the rank and the task data, and the
 * IPersistent methods rebuild tasks on load and copy them back on save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.RankAchievement;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Achievements.Facade
{
	public class LogicRankAchievements : LogicComponent<PresentationRankAchievements, LogicRankAchievements>, IPersistent<RankAchievementsSaveModel>
	{
		/// <summary>
		/// Write-only; every assignment goes to SetBannerOn.
		/// </summary>
		private bool bannerOn
		{
			set { SetBannerOn(value); }
		}

		/// <summary>
		/// Built from claimedCount, not completedCount: 2 claimed of 3 tasks gives "2/3".
		/// </summary>
		public string completedRatio
		{
			get { return GetCompletedRatio(); }
		}

		public int completedCount
		{
			get { return tasks.Count(t => t.completed); }
		}

		public int claimedCount
		{
			get { return tasks.Count(t => t.claimed); }
		}

		public string rankName
		{
			get { return GetRankName(); }
		}

		/// <summary>
		/// Returns 0 until InitDefaultData, Deserialize or OnLoaded has assigned data.
		/// </summary>
		public int currentRank
		{
			get { return data != null ? data.currentRank : 0; }
		}

		[Inject]
		public Game Game { get; set; }

		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }

		[Inject]
		public AchievementComplete AchievementComplete { get; set; }

		[Inject]
		public AchievementClaimed AchievementClaimed { get; set; }

		[Inject]
		public RankUpdated RankUpdated { get; set; }

		[Inject]
		public ISocialManager SocialManager { get; set; }

		[Inject]
		public IRewarder Rewarder { get; set; }

		/// <summary>
		/// Save model holding currentRank and tasksData; tasksData is refreshed from tasks only in
		/// Serialize.
		/// </summary>
		private RankAchievementsSaveModel data;

		/// <summary>
		/// Live tasks for the current rank only; OnClaim's idx is a position in this list, not a
		/// table index.
		/// </summary>
		public List<LogicRankAchievementsTask> tasks = new List<LogicRankAchievementsTask>();

		/// <summary>
		/// Highest rank found in the achievements table; it is 0 until Start runs, and GoNextRank
		/// never goes past it.
		/// </summary>
		private int maxRank;

		public int UnlockLevel { get { return 0; } }

		public Priority LoadPriority { get { return Priority.Simple; } }

		/// <summary>
		/// Each subscription here has a matching removal in CleanUp; keep the two lists in step, or
		/// a handler stays attached to the static event.
		/// </summary>
		protected override void PreStart()
		{
			StaticEvent<EquipDecorPurchase.Delegate, EstateType>.Event += PurchaseEquipDecor;
			StaticEvent<EarnCoins.Delegate, int>.Event += EarnCoins;
			StaticEvent<CompleteDailyActivity.Delegate>.Event += CompleteDailyActivity;
			StaticEvent<TrainVisitor.Delegate>.Event += TrainVisitor;
			StaticEvent<WatchAd.Delegate>.Event += WatchAd;
			StaticEvent<CompleteLaneQuest.Delegate>.Event += CompleteLaneQuest;
			StaticEvent<BuySportsman.Delegate>.Event += BuySportsman;
			StaticEvent<SellSportsman.Delegate>.Event += SellSportsman;
			StaticEvent<BuySportResource.Delegate, SportResourceShopItem>.Event += BuySportResource;
			StaticEvent<MakeJuice.Delegate, StorableType>.Event += MakeJuice;
			StaticEvent<HarvestFruits.Delegate, StorableType, int>.Event += HarvestFruit;
			StaticEvent<CompleteJuiceQuest.Delegate>.Event += CompleteJuiceQuest;
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += TrainSportsman;
		}

		protected override void CleanUp()
		{
			StaticEvent<EquipDecorPurchase.Delegate, EstateType>.Event -= PurchaseEquipDecor;
			StaticEvent<EarnCoins.Delegate, int>.Event -= EarnCoins;
			StaticEvent<CompleteDailyActivity.Delegate>.Event -= CompleteDailyActivity;
			StaticEvent<TrainVisitor.Delegate>.Event -= TrainVisitor;
			StaticEvent<WatchAd.Delegate>.Event -= WatchAd;
			StaticEvent<CompleteLaneQuest.Delegate>.Event -= CompleteLaneQuest;
			StaticEvent<BuySportsman.Delegate>.Event -= BuySportsman;
			StaticEvent<SellSportsman.Delegate>.Event -= SellSportsman;
			StaticEvent<BuySportResource.Delegate, SportResourceShopItem>.Event -= BuySportResource;
			StaticEvent<MakeJuice.Delegate, StorableType>.Event -= MakeJuice;
			StaticEvent<HarvestFruits.Delegate, StorableType, int>.Event -= HarvestFruit;
			StaticEvent<CompleteJuiceQuest.Delegate>.Event -= CompleteJuiceQuest;
			StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= TrainSportsman;
		}

		/// <summary>
		/// LINQ Max throws on an empty sequence, so the rank table must have at least one row.
		/// </summary>
		protected override void Start()
		{
			var rankAchievements = DataTables.instance.rankAchievements;
			maxRank = rankAchievements.Max((RankAchievementTableData item) => item.rank);
		}

		private void SetBannerOn(bool value)
		{
		}

		/// <summary>
		/// Reads data directly, so unlike currentRank it needs data to be set; returns an empty
		/// string when the rank has no reward entry.
		/// </summary>
		private string GetRankName()
		{
			if (DataTables.instance.rankReward.ContainsKey(data.currentRank))
			{
				return string.Format("{0} {1}", Loc.Get("AchievementsTrainerRankName"),
					Loc.Get(DataTables.instance.rankReward[data.currentRank].name));
			}

			return "";
		}

		private string GetCompletedRatio()
		{
			return claimedCount + "/" + tasks.Count;
		}

		/// <summary>
		/// Builds tasks only when none exist, so tasks restored by Deserialize are not duplicated
		/// when OnLoaded calls this.
		/// </summary>
		private void UpdateTasks()
		{
			if (tasks.Count == 0)
				AddTaskForCurrentRank();
		}

		/// <summary>
		/// Outside main mode no tasks are built. Otherwise every table row whose rank equals the
		/// current rank becomes a task, in table order, and each task is injected before it is
		/// added. The loop variable shadows the data field, hence this.data for the rank.
		/// </summary>
		private void AddTaskForCurrentRank()
		{
			if (!Game.IsInMainMode) return;
			var tables = DataTables.instance.rankAchievements;
			foreach (var data in tables)
			{
				if (data.rank == this.data.currentRank)
				{
					var taskData = new RankAchievementsTaskData()
						{
							task = data
						};
					var task = new LogicRankAchievementsTask(taskData, OnComplete)
						{
							parameter = taskData.task.parameter
						};
					Binder.injector.Inject(task, false);
					tasks.Add(task);
				}
			}
		}

		/// <summary>
		/// Gathers the table indices of every row at a lower rank, which are treated as done, plus
		/// the indices of completed current-rank tasks. Example: row ranks [0,0,1,1] at rank 1 with
		/// the last task completed give 0, 1 and 3. Lookups that fail with -1 are skipped.
		/// </summary>
		private List<int> GetAllIndicesOfCompletedTasks()
		{
			var result = new List<int>();
			
			var tables = DataTables.instance.rankAchievements;
			for (int i = 0; i < tables.Length; i++)
				if (tables[i].rank < currentRank)
					result.Add(i);

			foreach (var task in tasks)
			{
				if (task.completed)
				{
					int idx = GetIdxOfTask(task);
					if (idx >= 0)
						result.Add(idx);
				}
			}

			return result;
		}

		/// <summary>
		/// Narrows the table to current-rank rows, then to rows of the task's type. A single match
		/// is returned directly. Several matches are told apart by id and goal against the task's
		/// own row, so two HarvestFruits rows with ids 4 and 6 resolve by id. Returns -1 after
		/// logging when nothing matches.
		/// </summary>
		private int GetIdxOfTask(LogicRankAchievementsTask task)
		{
			var tables = DataTables.instance.rankAchievements.Where((RankAchievementTableData item) => (item.rank == currentRank)).ToArray();
			if (tables == null || tables.Length == 0)
			{
				Debug.LogError("GetIdxOfTask : no tasks for current rank – " + currentRank);
				return -1;
			}

			var filtered = tables.Where((RankAchievementTableData item) => (item.type == task.type)).ToArray();
			if (filtered.Length == 0)
			{
				Debug.LogErrorFormat("GetIdxOfTask : IMPOSIBRU task not found in table rank - {0}, type - {1}", currentRank, task.type.ToString());
				return -1;
			}

			if (filtered.Length == 1)
				return GetIdxOfTaskData(filtered[0]);

			for (int j = 0; j < filtered.Length; j++)
			{
				var item1 = filtered[j];
				var item2 = task.data.task;

				if ((item1.type == item2.type) && (item1.id == item2.id) && (item1.goal == item2.goal))
					return GetIdxOfTaskData(item1);
			}

			return -1;
		}

		/// <summary>
		/// Compares references, so only the exact row object from the table matches; the callers
		/// pass rows taken from that table.
		/// </summary>
		private int GetIdxOfTaskData(RankAchievementTableData taskData)
		{
			var tables = DataTables.instance.rankAchievements;
			for (int i = 0; i < tables.Length; i++)
				if ((object)tables[i] == (object)taskData) return i;

			return -1;
		}

		/// <summary>
		/// Given to every task as its completion callback. The analytics id is "rank.taskId", so
		/// rank 2 and task 7 give "2.7". Completion reports 100% but does not change the rank,
		/// which moves only after claiming.
		/// </summary>
		private void OnComplete(LogicRankAchievementsTask task)
		{
			Analytics.GameEvent("Achievement Completed", new GameEventParam("Level", PlayerProfile.level),
				new GameEventParam("Achievement id", data.currentRank + "." + task.id));

			var idx = GetIdxOfTask(task);
			bannerOn = true;
			SocialNetworkAchievement(idx);

			AchievementComplete.Dispatch();
		}

		/// <summary>
		/// The order matters: tasks are cleared and the rank raised before AddTaskForCurrentRank
		/// reads data.currentRank. The reward lookup uses the new rank. At maxRank the claimed
		/// tasks stay and only the refresh runs.
		/// </summary>
		private void GoNextRank()
		{
			if (data.currentRank < maxRank)
			{
				tasks.Clear();
				data.currentRank++;
				AddTaskForCurrentRank();
				var fbrewardid = DataTables.instance.rankReward[data.currentRank].reward;
				epm.RankLevelUp(fbrewardid, data.currentRank); 
				RankUpdated.Dispatch(data.currentRank);
			}
			else epm.UpdateIfVisible();
		}

		/// <summary>
		/// Every matching task advances, not just the first; nothing happens when no task matches.
		/// </summary>
		private void IncrementTaskWithId(RankAchievementType type, int id, int value)
		{
			var foundTasks = tasks.Where((LogicRankAchievementsTask task) => (task.type == type && task.id == id)).ToArray();
			foreach (var task in foundTasks)
				task.CompleteSteps(value);
		}

		/// <summary>
		/// The parameter comes from the task's table row, set in AddTaskForCurrentRank or
		/// Deserialize, and is compared as a string.
		/// </summary>
		private void IncrementTaskWithParameter(RankAchievementType type, string parameter, int value)
		{
			var foundTasks = tasks.Where((LogicRankAchievementsTask task) => (task.type == type && task.parameter == parameter)).ToArray();
			foreach (var task in foundTasks)
				task.CompleteSteps(value);
		}

		private void IncrementTask(RankAchievementType type, int value)
		{
			var foundTasks = tasks.Where((LogicRankAchievementsTask task) => (task.type == type)).ToArray();
			foreach (var task in foundTasks)
				task.CompleteSteps(value);
		}

		/// <summary>
		/// Reports at 100% every achievement from lower ranks, along with the completed ones at
		/// this rank.
		/// </summary>
		public void SyncAllAchievements()
		{
			var indicesOfCompletedTasks = GetAllIndicesOfCompletedTasks();
			
			bannerOn = false;

			foreach (var idx in indicesOfCompletedTasks)
				SocialNetworkAchievement(idx);
		}

		/// <summary>
		/// idx indexes both rankAchievementsSocial and rankAchievements, so the two tables must
		/// stay row-aligned. A negative idx, or one beyond the social table, is logged and nothing
		/// is reported. Each network that supports achievements gets the same Google Play id and
		/// percent.
		/// </summary>
		private void SocialNetworkAchievement(int idx, float percent = 100F)
		{
			var socialManager = SocialManager;
			var achievements = DataTables.instance.rankAchievementsSocial;
			
			if (idx < 0)
			{
				Debug.LogError("AchievementProgress : idx < 0");
				return;
			}
			
			if (idx < achievements.Length)
			{
				var androidID = achievements[idx].googlePlayID;
				var data = DataTables.instance.rankAchievements[idx];
				
				Debug.LogFormat("Going to report achievement id {0}, type {1}, id {2}, goal {3}", androidID, data.type, data.id, data.goal);

				var networks = socialManager.GetAll(network => network.SupportsAchievements, true);
				foreach (var network in networks)
					network.ReportAchievement(androidID, percent);
			}
			else Debug.LogError("AchievementProgress : idx out of bounds");
		}

		/// <summary>
		/// Any exception from GoNextRank is logged and swallowed. An empty task list also passes
		/// the check, since 0 equals 0.
		/// </summary>
		public void GoNextRunkIfNecessary()
		{
			try
			{
				if (tasks.Count == claimedCount)
					GoNextRank();
			}
			catch (Exception e)
			{
				Debug.LogError("GoNextRunkIfNecessary exception : " + e.Message);
			}
		}

		/// <summary>
		/// Marks the task claimed and pays its FitBucks reward, tagged "task_" plus the list index.
		/// Claiming the last unclaimed task advances the rank. The refresh and the
		/// AchievementClaimed signal run even when idx is out of range.
		/// </summary>
		public void OnClaim(int idx)
		{
			if (idx < tasks.Count)
			{
				var task = tasks[idx];
				task.claimed = true;
				Rewarder.GiveReward(new CurrencyReward(task.reward.Of<Currencies.FitBucks>(), new SpendingInfo("Achievement Complete", "task_" + idx), false));
				if (tasks.Count == claimedCount)
					GoNextRank();
			}
			else Debug.LogError("LogicRankAchievement::OnCliam wrong idx");

			epm.UpdateIfVisible();
			AchievementClaimed.Dispatch();
		}

		/// <summary>
		/// Pays the reward of the rank already reached; if that rank has no reward entry, nothing
		/// is paid.
		/// </summary>
		public void OnClaimLevelUp()
		{
			var dict = DataTables.instance.rankReward;
			if (dict.ContainsKey(data.currentRank))
			{
				var rewardValue = dict[data.currentRank].reward;
				Rewarder.GiveReward(new CurrencyReward(rewardValue.Of<Currencies.FitBucks>(), new SpendingInfo("Achievement Rank Reached", "rank_" + data.currentRank), false));
			}
		}

		/// <summary>
		/// Equipment advances both the per-id BuyEquip tasks and the equipment total; decor
		/// advances only its total; other subtypes count for nothing.
		/// </summary>
		private void PurchaseEquipDecor(EstateType estateType)
		{
			if (estateType.itemType == EstateType.Subtype.Equipment)
			{
				IncrementTaskWithId(RankAchievementType.BuyEquip, estateType.id, 1);
				IncrementTask(RankAchievementType.BuyEquipTotal, 1);
			}
			else if (estateType.itemType == EstateType.Subtype.Decor)
				IncrementTask(RankAchievementType.BuyDecorTotal, 1);
		}

		/// <summary>
		/// The coin amount is added as steps, so earning 250 coins adds 250.
		/// </summary>
		private void EarnCoins(int coins)
		{
			IncrementTask(RankAchievementType.EarnCoins, coins);
		}

		private void CompleteDailyActivity()
		{
			IncrementTask(RankAchievementType.CompleteDailyActivitiesTotal, 1);
		}

		private void TrainVisitor()
		{
			IncrementTask(RankAchievementType.TrainVisitors, 1);
		}

		private void WatchAd()
		{
			IncrementTask(RankAchievementType.WatchAd, 1);
		}

		private void CompleteLaneQuest()
		{
			IncrementTask(RankAchievementType.CompleteLaneQuest, 1);
		}

		/// <summary>
		/// The person and the new type are ignored; any type change counts as one.
		/// </summary>
		private void TrainSportsman(PersonSportsman person, SportsmanType type)
		{
			IncrementTask(RankAchievementType.TrainSportsmen, 1);
		}

		private void BuySportsman()
		{
			IncrementTask(RankAchievementType.BuySportsmen, 1);
		}

		private void SellSportsman()
		{
			IncrementTask(RankAchievementType.SellSportsmen, 1);
		}

		private void BuySportResource(SportResourceShopItem item)
		{
			IncrementTask(RankAchievementType.BuySportResource, 1);
		}

		/// <summary>
		/// Matched by the storable's Id string against the task parameter.
		/// </summary>
		private void MakeJuice(StorableType id)
		{
			IncrementTaskWithParameter(RankAchievementType.MakeJuice, id.Id, 1);
		}

		/// <summary>
		/// Adds the harvested count, so 3 fruits add 3 steps.
		/// </summary>
		private void HarvestFruit(StorableType id, int count)
		{
			IncrementTaskWithParameter(RankAchievementType.HarvestFruits, id.Id, count);
		}

		private void CompleteJuiceQuest()
		{
			IncrementTask(RankAchievementType.CompleteJuiceQuest, 1);
		}

		/// <summary>
		/// Starts with a fresh save model and builds tasks for its rank.
		/// </summary>
		void IPersistent.InitDefaultData()
		{
			data = new RankAchievementsSaveModel();
			UpdateTasks();
		}

		/// <summary>
		/// In main mode, rebuilds tasks from the saved task data. Parameters are not read from the
		/// save but taken again from the table. Each current-rank row of the same type overwrites
		/// the parameter until a row also matching id and goal is found, so an exact match wins and
		/// otherwise the last row of that type is used. Returns true in every case.
		/// </summary>
		bool IPersistent<RankAchievementsSaveModel>.Deserialize(RankAchievementsSaveModel obj)
		{
			data = obj;

			if (Game.IsInMainMode)
			{
				foreach (var taskData in data.tasksData)
				{
					var task = new LogicRankAchievementsTask(taskData, OnComplete);
					Binder.injector.Inject(task, false);
					tasks.Add(task);

					//load parameter from table
	                var data = DataTables.instance.rankAchievements;
					bool exact = false;
	                foreach (var item in data)
	                {
						if (!exact && item.rank == this.data.currentRank && item.type == taskData.task.type)
						{
							task.parameter = item.parameter;
							exact = item.id == taskData.task.id && item.goal == taskData.task.goal;
						}
	                }
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the same model object each time after rewriting its task list; if tasks is
		/// empty, as outside main mode, the saved list becomes empty.
		/// </summary>
		RankAchievementsSaveModel IPersistent<RankAchievementsSaveModel>.Serialize()
		{
			data.tasksData.Clear();
			foreach (var task in tasks)
				data.tasksData.Add(task.data);

			return data;
		}

		void IPersistent.OnPreLoad()
		{
		}

		/// <summary>
		/// Falls back to a fresh model when nothing was loaded; UpdateTasks then builds tasks only
		/// if Deserialize added none.
		/// </summary>
		void IPersistent.OnLoaded(bool success)
		{
			if (data == null)
				data = new RankAchievementsSaveModel();

			UpdateTasks();
		}

		/// <summary>
		/// At rank 5, any saved HarvestFruits task with id 5 is rewritten to id 4. The local tasks
		/// here is the saved task data, not the field.
		/// </summary>
		void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			var tasks = data.tasksData;

			if (currentRank == 5)
			{
				foreach (var task in tasks)
				{
					if (task.task.type == RankAchievementType.HarvestFruits && task.task.id == 5)
						task.task.id = 4;
				}
			}
		}

		void IPersistent.OnLoadSkipped()
		{
		}
	}
}

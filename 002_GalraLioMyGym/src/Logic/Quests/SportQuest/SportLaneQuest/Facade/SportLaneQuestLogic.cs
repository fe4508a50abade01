/*
 * Unity logic component for sport lane quests. It creates and injects a LaneQuestManager on Start
 * and re-raises the manager's update event. Persistence is handed to that manager. Claim checks
 * the sportsmen shortage and storage space, then ClaimReward charges money for any shortage the
 * caller chose to ignore, removes sportsmen, grants each reward, marks the quest claimed and sends
 * events and analytics. A separate sequence reward of platinum or fitbucks, sized by the quest
 * count, can be generated and later cleared by a timed coroutine. Members that read QuestManager
 * or Quests depend on Start having run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Data.Sport;
using CompleteLaneQuestEvent = GalraLio.MyGym.Logic.Achievements.CompleteLaneQuest;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.Utils;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using UnityEngine;
using GalraLio.MyGym.Presentation.Facades;
using DebuggerStepThroughAttribute = System.Diagnostics.DebuggerStepThroughAttribute;
using UnityEngine.Events;
using EditorBrowsableAttribute = System.ComponentModel.EditorBrowsableAttribute;
using ConditionalAttribute = System.Diagnostics.ConditionalAttribute;
using GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade
{
    public class SportLaneQuestLogic : LogicComponent<SportLaneQuestPresenter, SportLaneQuestLogic>, IPersistent<LaneQuestSaveModel>
    {
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IRewarder Rewarder { get; set; }
		[Inject] public IStorage Storage { get; set; }
		[Inject] public LogicTutorial LogicTutorial { get; set; }
		[Inject] public LogicSportsmen LogicSportsmen { get; set; }
		[Inject] public SportsmanTrainingLogic SportsmanTrainingLogic { get; set; }
		[Inject] public LogicSportAgency LogicSportAgency { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }


        /// <summary>
        /// Holds the running clear-reward coroutine. While it is set, DestroyRewardInSeconds starts
        /// no new job. DestroyRewardJob sets it back to null when it ends.
        /// </summary>
        System.Collections.IEnumerator destroyRewardJob;
        /// <summary>
        /// Filled on the first read of CooldownSkipSettings and reused after that.
        /// </summary>
        ISkipSettings cachedCooldownSkipSettings;

        public LaneQuestManager QuestManager { get; private set; }
		public event Action onQuestsUpdated;
        public event Action<Room> onRoomSizeUpdated;
        /// <summary>
        /// The accessors pass handlers straight to SportsmanTrainingLogic. This class keeps no list
        /// of its own.
        /// </summary>
        public event Action OnExerciseFinish
        {
            add { SportsmanTrainingLogic.OnExerciseFinish += value; }
            remove { SportsmanTrainingLogic.OnExerciseFinish -= value; }
        }

        public Priority LoadPriority => Priority.Simple;
        public bool IsClubInEditMode => EquipmentManager.isInEditMode;
        public bool IsTutorialQuest => QuestManager.IsCurentQuestTutorial;
        public LaneQuestLogic CurrentLaneQuest => QuestManager.CurrentLaneQuest;
        /// <summary>
        /// Only true once the sport club room's expand level is above zero.
        /// </summary>
        public bool CanUseMyFeature => RoomManager.Get<SportClubRoom>().ExpandLevel > 0;
        public string PropertyName => PropertyType.Name;
        public Type PropertyType => typeof(LaneQuestManager.LaneQuestPersistentData);
        public bool IsLaneQuestTutorialRunning => LogicTutorial.IsTutorialRunning<SportClubTutorialSequence>();
        public ISkippable CurrentStateSkippable => QuestManager.CurrentSkippable;
        public float Progress => GetProgress();
        /// <summary>
        /// The ??= pattern builds the settings from balance data once and caches them.
        /// </summary>
        public ISkipSettings CooldownSkipSettings => cachedCooldownSkipSettings
                                      ?? (cachedCooldownSkipSettings =
                                              new BalanceDataSkipSettings(
                                                  DataTables.instance.balanceData.Quests.LaneQuests
                                                            .cooldownQuestSkipSettings));

        /// <summary>
        /// Looked up through CurrentLaneQuest on each access, so it always reflects the manager's
        /// current lane quest.
        /// </summary>
        List<SingleSportLaneQuest> Quests => CurrentLaneQuest.GetQuestList();
		public Reward SequenceReward { get; private set; }


		protected override void Start()
        {
            base.Start();
            // Paired with the unsubscribe in CleanUp so the static event holds no handler after
            // cleanup.
            StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event += OnRoomSizeUpdated;

			// The manager exists only from here on. Quests, Progress, Claim and the persistence
			// members all go through it.
			QuestManager = new LaneQuestManager();
			Binder.injector.Inject(QuestManager);
			// Forwards the manager's UnityEvent as this class's C# event. If nobody is subscribed,
			// the call does nothing.
			QuestManager.onQuestsUpdated.AddListener(() => { onQuestsUpdated?.Invoke(); });
		}

		protected override void CleanUp()
        {
            base.CleanUp();
            StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>.Event -= OnRoomSizeUpdated;
            
            // Unsubscribes each quest in the current lane quest.
            foreach (var quest in Quests)
            {
                quest.Unsubscribe();
            }
        }

        #region External
        public void DestroyRewardInSeconds(float seconds)
        {
            // Needs a reward to exist and no job running, so repeated calls during the delay are
            // ignored.
            if (destroyRewardJob == null && this.SequenceReward != null)
            {
                destroyRewardJob = DestroyRewardJob(seconds);
                Coroutiner.StartCoroutine(destroyRewardJob);
            }
        }

        public void ResetSequenceReward()
        {
            this.SequenceReward = null;
        }

        public void GenerateSequenceReward()
        {
            this.SequenceReward = GetRandomSequenceReward();
        }

        public int GetSportsmenShortage(SingleSportLaneQuest quest)
        {
            // Total of goal minus done across objectives. For example, goals 5 and 3 with 2 and 3
            // done give 3.
            return quest.Objectives.Sum(o => o.IterationsGoal - o.IterationsDone);
        }

        public int GetIterationsDone(SportObjectiveLogic<SportObjectiveData> questObjective)
        {
            // Counts sportsmen of that type that are Idle, Entering or ExerciseComplete.
            return LogicSportsmen.GetSportsmanCount(questObjective.sportsmanType, null,
                                                    PersonState.Idle, PersonState.Entering,
                                                    PersonState.ExerciseComplete);
        }

        public void Claim(int questIndex, SportsmanCostUnit[] ignoredShortage)
		{
			var quest = CurrentLaneQuest.GetQuest(questIndex);
			if (quest == null)
			{
				// A bad index throws NullReferenceException here, before any check or spending.
				throw new NullReferenceException();
			}

			// While any tutorial runs, both the shortage check and the storage check are skipped.
			if (!LogicTutorial.IsAnyTutorialRunning)
			{
				foreach (var objective in quest.Objectives)
				{
					var shortage = objective.IterationsGoal - objective.IterationsDone;
					if (shortage > 0)
					{
						// With no ignoredShortage, any shortage at all blocks the claim. Otherwise
						// it blocks when this sportsman type is not listed or the listed count
						// covers less than the gap, e.g. gap 3 with count 2 throws.
						if (ignoredShortage == null || !ignoredShortage.Any(x => x.sportsmanType == objective.sportsmanType) || shortage > ignoredShortage.First(x => x.sportsmanType == objective.sportsmanType).count)
						{
							throw new NeedMoreSportsmensException();
						}
					}
				}

				// ToDictionary throws ArgumentException if two resource rewards share an itemId.
				var amount = quest.rewards
							  .Where(r => r.rewardType == SportQuestRewardType.Resource)
							  .ToDictionary(r => r.itemId, r => r.count);

				// Storage is only asked when the quest has at least one resource reward.
				if (amount.Count > 0 && !Storage.CanAcceptResourcesCompletely(amount))
				{
					throw new NeedMoreStorageException();
				}

			}

            // Reached once every check passes, or straight away during a tutorial.
            ClaimReward(quest, ignoredShortage);
        }

		public bool FinishCooldownStateIfCan()
		{
			return QuestManager.FinishCooldownStateIfCan();
		}

		public void SetAutoFinishCooldownCondition(Func<bool> condition)
		{
			QuestManager.CanAutoFinishCooldown = condition;
		}

		public void StartTutorQuest()
		{
			QuestManager.StartTutorialQuest();
		}
        #endregion

        #region Void Serializer
        void IPersistent.InitDefaultData()
        {
			// Do Nothing.
		}

        /// <summary>
        /// A null save model counts as success and leaves the manager's state as it was.
        /// </summary>
        bool IPersistent<LaneQuestSaveModel>.Deserialize(LaneQuestSaveModel obj)
        {
            if (obj == null)
            {
                return true;
            }
            QuestManager.RestoreData(obj);

            return true;
        }

        LaneQuestSaveModel IPersistent<LaneQuestSaveModel>.Serialize()
        {
			return QuestManager.GetPersistentData();
        }
		void IPersistent.OnPreLoad()
		{
			// Do Nothing.
		}

		void IPersistent.OnLoaded(bool success)
		{
			// Do Nothing.
		}

		void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			// Hands the time spent away to the manager so its timers catch up after loading.
			QuestManager.PushTimer(timePassedSinceSave);
		}


		void IPersistent.OnLoadSkipped()
		{
			// Do Nothing.
		} 
        #endregion

        #region Main Logic

        /// <summary>
        /// With an ignored shortage, the cost of those sportsmen is paid first. If SpendMoney
        /// returns false, nothing is removed or granted, and no exception is thrown.
        /// </summary>
        void ClaimReward(SingleSportLaneQuest quest, SportsmanCostUnit[] ignoredShortage = null)
        {
			if (ignoredShortage == null || PlayerProfile.SpendMoney(LogicSportsmen.GetSportsmanCost(ignoredShortage).ToItemPrice(), new SpendingInfo("Sportsmen", "claim lane quest")))
			{
				foreach (var objective in quest.Objectives)
				{
					// Chooses how many sportsmen to take. Without a list it takes IterationsDone.
					// For a listed type it takes the goal minus the listed count, so goal 5 with
					// count 2 removes 3. Unlisted types take IterationsDone.
					var objectiveRemove = ignoredShortage == null
											  ? objective.IterationsDone
											  : ignoredShortage.Any(x => x.sportsmanType == objective.sportsmanType)
												  ? objective.IterationsGoal - ignoredShortage.First(x => x.sportsmanType == objective.sportsmanType).count
												  : objective.IterationsDone;

					// Nothing is removed when the computed count is zero or less.
					if (objectiveRemove > 0)
					{
						LogicSportsmen.RemoveSportsmen(objective.sportsmanType, objectiveRemove, new SpendingInfo("LaneQuest", objective.sportsmanType.ToString()));
					}
				}

				var spendingInfo = new SpendingInfo("LaneQuest", quest.questTypeId);
				// These totals only feed the analytics event. crownsSpent counts Platinum rewards.
				int crownsSpent = 0;
				int coinsSpent = 0;
				int resourcesSpent = 0;
				int expSpent = 0;
				foreach (var reward in quest.rewards)
				{
					var r = reward;
					switch (r.rewardType)
					{
						case SportQuestRewardType.Coin:
							Rewarder.GiveReward(new CurrencyReward(r.count.Of<Coins>(), spendingInfo));
							coinsSpent += r.count;
							break;
						case SportQuestRewardType.Platinum:
							Rewarder.GiveReward(new CurrencyReward(r.count.Of<Platinum>(), spendingInfo));
							crownsSpent += r.count;
							break;
						case SportQuestRewardType.Resource:
							Rewarder.GiveReward(new ResourcesReward(r.itemId, r.count, spendingInfo));
							resourcesSpent += r.count;
							break;
						case SportQuestRewardType.Experience:
							Rewarder.GiveReward(new ExpReward(r.count));
							expSpent += r.count;
							break;
                        // FitPoints go straight to the profile instead of through Rewarder.
                        // Neither FitPoints nor Fitbucks are added to the analytics totals.
                        case SportQuestRewardType.FitPoints:
                            PlayerProfile.AddFitPoints(r.count);
                            break;
                        case SportQuestRewardType.Fitbucks:
                            Rewarder.GiveReward(new CurrencyReward(r.count.Of<FitBucks>(),
                                                                   new SpendingInfo("LaneQuest", "Reward")));
                            break;
						default:
							Debug.LogError("Error RewardType " + r.rewardType);
							break;
					}
				}

                var currentQuestLine = CurrentLaneQuest;
				// The index is read before ForceComplete and Claim, and it is sent in the claimed
				// event.
				var questIndex = CurrentLaneQuest.GetQuestList().IndexOf(quest);

				// The quest is forced complete first and then marked claimed.
				quest.ForceComplete();
                quest.Claim();

                StaticEvent<LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int>.Send(currentQuestLine, questIndex);
				StaticEvent<CompleteLaneQuestEvent.Delegate>.Send();

				Analytics.GameEvent("SportLaneQuestComplete",
									new GameEventParam("Level", PlayerProfile.level),
									new GameEventParam("Reward Platinum amount", crownsSpent),
									new GameEventParam("Reward XP amount", expSpent),
									new GameEventParam("Reward Coins amount", coinsSpent),
									new GameEventParam("Reward Resource amount", resourcesSpent),
									new GameEventParam("QuestType", quest.questTypeId)
				);
			}
		}

        #region Tools
        private Reward GetRandomSequenceReward()
        {
            var objectiveCount = Quests.Count;
            if (objectiveCount > 0)
            {
                const float platinumChance = 0.5f;

                // Random.value against 0.5 gives an even split between platinum and fitbucks.
                if (UnityEngine.Random.value < platinumChance)
                {
                    // The amount equals the number of quests, so 4 quests give 4 platinum or 4
                    // fitbucks. No quests gives null.
                    return new CurrencyReward(objectiveCount.Of<Platinum>(), new SpendingInfo("LaneQuestReward", ""));
                }

                return new CurrencyReward(objectiveCount.Of<FitBucks>(), new SpendingInfo("LaneQuestReward", ""));
            }

            return null;
        }

        float GetProgress()
        {
            if (Quests.Count > 0)
            {
                // Fraction of quests already claimed. For example, 2 of 4 gives 0.5. With no
                // quests it returns 0 to avoid dividing by zero.
                var res = Quests.Count(q => q.Claimed);

                return (float)res / Quests.Count;
            }

            return 0.0f;
        }

        private IEnumerator DestroyRewardJob(float seconds)
        {
            // Waits one frame before calling epm.TakeRewardFX with the same delay.
            yield return null;

            epm.TakeRewardFX(seconds);

            yield return new WaitForSeconds(seconds);

            // Clearing the field lets a later DestroyRewardInSeconds start a new job.
            this.destroyRewardJob = null;
            this.SequenceReward = null;

            // Runs after the reward is cleared, so the update sees no reward.
            epm?.UpdateReward();
        }
		
		private void OnRoomSizeUpdated(Room room)
        {
            // Only size changes of the sport club room are passed on to subscribers.
            if (room.Type == RoomType.SportClub)
            {
                onRoomSizeUpdated?.Invoke(room);
            }
        }
        #endregion

        #endregion
    }

    public class NeedMoreBucksException : Exception { }

	/// <summary>
	/// Thrown by Claim when storage cannot take all the resource rewards.
	/// </summary>
	public class NeedMoreStorageException : Exception { }

	public class QuestNotCompletedException : Exception { }

	/// <summary>
	/// Thrown by Claim when a shortage is not covered by the ignored list.
	/// </summary>
	public class NeedMoreSportsmensException : Exception { }
}

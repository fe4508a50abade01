/*
 * Base class for the lane quest manager states. Each state fills a LaneQuestSaveModel in Start and
 * turns it into a LaneQuestLogic through LoadQuestFromPersistent. Assigning LaneQuestLogic raises
 * onQuestLogicUpdated, and after Prepare every quest claim raises it as well. onStateCompleted
 * fires when FastForwardTimer drains the saved state timer, or when a subclass decides. The
 * injected properties must be set before Prepare or LoadQuestFromPersistent runs, because both use
 * them. Coroutines run on a hidden MonoBehaviour that each state instance creates the first time
 * it needs one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using static GalraLio.MyGym.Data.BalanceData.StorageBalance;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager
{
    public abstract class LaneQuestManagerState
    {
        [Inject] public SportLaneQuestLogic SportLaneQuestLogic { get; set; }

        [Inject] public QuestClaimed<SingleSportLaneQuest, SportLaneQuestData> QuestClaimed { get; set; }

        [Inject] public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }

        public UnityEvent onStateCompleted { get; private set; }

        public UnityEvent onQuestLogicUpdated { get; private set; }

        private LaneQuestLogic laneQuestLogic;

        /// <summary>
        /// The setter raises onQuestLogicUpdated on every assignment, even if the same object is
        /// assigned again, so listeners always re-read the current quest set.
        /// </summary>
        public LaneQuestLogic LaneQuestLogic
        {
            get { return laneQuestLogic; }
            protected set
            {
                laneQuestLogic = value;
                onQuestLogicUpdated.Invoke();
            }
        }

        /// <summary>
        /// Null means this state offers nothing to skip; subclasses may override it.
        /// </summary>
        public virtual ISkippable Skippable => null;

        public LaneQuestSaveModel persistentData { get; protected set; }

        protected static readonly string[] QuestTypeIds = new string[]
        {
            "LaneQuestLocalEvent",
            "LaneQuestCityEvent",
            "LaneQuestCountryEvent",
            "LaneQuestContinentalEvent",
            "LaneQuestWorldEvent"
        };

        public abstract string DebugStateName { get; }

        private MonoBehaviour coroutinerInstance;

        private MonoBehaviour coroutiner
        {
            get
            {
                // The host is created lazily under a lock on the state. Unity's overloaded null
                // check treats a destroyed component as null, so a fresh host GameObject is made
                // if the old one was destroyed.
                lock (this)
                {
                    if (coroutinerInstance == null)
                    {
                        GameObject coroutinerGameObject = new GameObject("~LaneQuestsCoroutiner");
                        coroutinerInstance = coroutinerGameObject.AddComponent<CoroutinerDummyBehaviour>();
                    }

                    return coroutinerInstance;
                }
            }
        }

        /// <summary>
        /// Both events exist before any subclass code runs, so the LaneQuestLogic setter and
        /// Prepare never invoke or subscribe to a null event.
        /// </summary>
        protected LaneQuestManagerState()
        {
            onStateCompleted = new UnityEvent();
            onQuestLogicUpdated = new UnityEvent();
        }

        public virtual void Start(LaneQuestSaveModel oldData)
        {
        }

        public virtual void Release()
        {
        }

        /// <summary>
        /// Builds five rewards (coins, fit points, experience, one resource, platinum), sorts them
        /// by SportQuestReward's own ordering, and leaves questTypeId empty for the caller to fill
        /// in.
        /// </summary>
        protected virtual SportLaneQuestData GenerateQuestDataFromObjectives(List<SportObjectiveData> objectives)
        {
            List<SportQuestReward> rewards = new List<SportQuestReward>();
            // If no resource is flagged availableAsSportLaneQuestReward, this array is empty,
            // Random.Range(0, 0) returns 0, and the indexing below throws.
            var possibleRewards = DataTables.instance.balanceData.Storage.Resources
                                            .Where(x => x.Value.availableAsSportLaneQuestReward)
                                            .Select(x => x.Key)
                                            .ToArray();
            // Coins are the sum, over each sportsman type used by the objectives, of its total
            // iteration goal times its coin cost. For example, goals of 3 and 2 for a type costing
            // 40 give 200 coins, then pins max((int)(201 * 0.01), 1) = 2, experience (int)(200 /
            // 3.2) = 62, and platinum ceil(5 / 4) = 2.
            var coinsReward = DataTables.instance.sportsmen.Where(p => objectives.Any(o => o.sportsmanType == p.Key)).Select(p =>
                    new
                    {
                        sportsmanType = p.Key,
                        cost = p.Value.coins,
                        goalCount = objectives.Sum(o => o.sportsmanType == p.Key ? o.iterationsGoal : 0)
                    })
                .Sum(p => p.goalCount * p.cost);
            // Pins never drop below 1, even when coins are 0.
            int pinsReward = Mathf.Max((int) ((coinsReward + 1) * 0.01f), 1);
            int experienceReward = (int) (coinsReward / 3.2 /*obtained empirically*/);
            // Random.Range with int arguments excludes the upper bound, so every eligible resource
            // has an equal chance.
            var resourceReward = possibleRewards[UnityEngine.Random.Range(0, possibleRewards.Length)];
            int platinumReward = Mathf.CeilToInt(objectives.Sum(o => o.iterationsGoal) / 4f);
            rewards.Add(new SportQuestReward {count = coinsReward, rewardType = SportQuestRewardType.Coin});
            rewards.Add(new SportQuestReward {count = pinsReward, rewardType = SportQuestRewardType.FitPoints});
            rewards.Add(new SportQuestReward {count = experienceReward, rewardType = SportQuestRewardType.Experience});
            rewards.Add(new SportQuestReward {count = 1, rewardType = SportQuestRewardType.Resource, itemId = resourceReward});
            rewards.Add(new SportQuestReward {count = platinumReward, rewardType = SportQuestRewardType.Platinum});
            rewards.Sort();

            return new SportLaneQuestData
            {
                questTypeId = string.Empty,
                rewards = rewards.ToArray()
            };
        }

        /// <summary>
        /// Logs and returns without touching LaneQuestLogic when no save model exists yet.
        /// </summary>
        protected virtual void LoadQuestFromPersistent()
        {
            if (persistentData == null)
            {
                Debug.LogError("Persistent data not ready for load, we can't load lane quest!");
                return;
            }

            // Null quest type ids become empty strings before the quests are built from this data.
            for (int questIndex = 0; questIndex < persistentData.questDatas.Length; questIndex++)
            {
                if (persistentData.questDatas[questIndex].questTypeId == null)
                {
                    persistentData.questDatas[questIndex].questTypeId = string.Empty;
                }
            }

            // An already expired timer (zero or fewer seconds left) is dropped as null rather than
            // kept.
            LaneQuestLogic newLaneQuestLogic = new LaneQuestLogic
            {
                CurrentStateTimer = persistentData.questStateTimer.SecondsToFinish > 0 ? persistentData.questStateTimer : null,
                State = persistentData.questState,
                IsLastProgressAccumulationFailed = persistentData.isLastProgressAccumulationFailed
            };
            for (int questIndex = 0; questIndex < persistentData.questDatas.Length; questIndex++)
            {
                SingleSportLaneQuest quest = new SingleSportLaneQuest(persistentData.questDatas[questIndex]);
                // objectiveDatas is read with the same index as questDatas, so it needs a row for
                // every quest.
                for (int objectiveIndex = 0; objectiveIndex < persistentData.objectiveDatas[questIndex].Length; objectiveIndex++)
                {
                    quest.AddObjective(new SportObjectiveLogic<SportObjectiveData>
                        (persistentData.objectiveDatas[questIndex][objectiveIndex],
                            SportLaneQuestLogic.GetIterationsDone
                        ));
                }

                // Each quest is injected before it joins the logic, so its dependencies are set by
                // the time anything reads it.
                Binder.injector.Inject(quest, false);

                newLaneQuestLogic.AddQuest(quest);
            }

            // The logic is assigned only once every quest is built, so onQuestLogicUpdated fires
            // once with the complete set.
            LaneQuestLogic = newLaneQuestLogic;
        }

        /// <summary>
        /// onStateCompleted fires on every call made while the timer sits at or below zero, not
        /// just the first one.
        /// </summary>
        public virtual void FastForwardTimer(float totalSeconds)
        {
            if (persistentData?.questStateTimer != null)
            {
                persistentData.questStateTimer.FastForward(totalSeconds);

                if (persistentData.questStateTimer.SecondsToFinish <= 0f)
                    onStateCompleted.Invoke();
            }
        }

        protected void StartCoroutine(IEnumerator coroutine)
        {
            coroutiner.StartCoroutine(coroutine);
        }

        protected void StopAllCoroutines()
        {
            coroutiner.StopAllCoroutines();
        }

        /// <summary>
        /// An empty component that serves only as a host for StartCoroutine and StopAllCoroutines.
        /// </summary>
        private class CoroutinerDummyBehaviour : MonoBehaviour
        {
            
        }

        /// <summary>
        /// The listener is an anonymous lambda that is never stored, so it cannot be removed, and
        /// each extra call to Prepare adds another notification per claim.
        /// </summary>
        public void Prepare()
        {
            QuestClaimed.AddListener(quest =>
            {
                onQuestLogicUpdated.Invoke();
            });
        }
    }
}

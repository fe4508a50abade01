/*
 * State used for the tutorial lane quest. Start ignores the previous save and builds a fresh model
 * holding one quest that needs a single Sportsman_1 iteration, with a 999999-second timer and the
 * Tutorial state. It loads that model into quest logic and finishes the state as soon as a quest
 * claim is reported. Its rewards come from its own generator (coins, experience, one resource and
 * 5 Fitbucks), not the base mix.
 */
using GalraLio.MyGym.Data;
using static GalraLio.MyGym.Data.BalanceData.StorageBalance;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Storables;
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Timer;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager
{
    public class LaneQuestManagerTutorialState : LaneQuestManagerState
    {
        public override string DebugStateName => "Tutorial";

        public override void Start(LaneQuestSaveModel oldData)
        {
            persistentData = new LaneQuestSaveModel
            {
                questStateTimer = new TimerFloat(999999),
                questDatas = new SportLaneQuestData[1]
            };

            var objectives = new List<SportObjectiveData>
            {
                new SportObjectiveData
                {
                    sportsmanType = SportsmanType.Sportsman_1,
                    iterationsGoal = 1,
                },
            };
            // The generator leaves questTypeId empty, so the tutorial id is set straight
            // afterwards.
            persistentData.questDatas[0] = GenerateQuestDataFromObjectives(objectives);
            persistentData.questDatas[0].questTypeId = "LaneQuestTutorialEvent";

            {
                // Experience and FitPoints counts are multiplied by the total iteration goal. The
                // tutorial generator adds no FitPoints, so only Experience changes, and with a
                // goal of 1 it stays the same (for example, 5 × 1 = 5).
                for (int i = 0; i < persistentData.questDatas[0].rewards.Length; i++)
                {
                    if (persistentData.questDatas[0].rewards[i].rewardType == SportQuestRewardType.Experience
                        || persistentData.questDatas[0].rewards[i].rewardType == SportQuestRewardType.FitPoints)
                    {
                        persistentData.questDatas[0].rewards[i].count = persistentData.questDatas[0].rewards[i].count * objectives.Sum(o => o.iterationsGoal);
                    }
                }
            }
            
            // There is one objective row, matching questDatas[0], because LoadQuestFromPersistent
            // pairs them by index.
            persistentData.objectiveDatas = new SportObjectiveData[][]
            {
                objectives.ToArray()
            };
            
            persistentData.questState = LaneQuestState.Tutorial;
            
            // Loading happens before the claim listener is attached, so the assignment raises
            // onQuestLogicUpdated but cannot complete the state.
            LoadQuestFromPersistent();
            
            // Any claimed quest completes the state; Release detaches this handler again.
            QuestClaimed.AddListener(OnQuestClaim);
            
            base.Start(oldData);
        }

        private void OnQuestClaim(BaseQuestLogic<SingleSportLaneQuest, SportLaneQuestData> quest)
        {
            onStateCompleted.Invoke();
        }

        /// <summary>
        /// After the base load, any quest whose type id is still null or empty gets the tutorial
        /// id, so saved tutorial quests always carry one.
        /// </summary>
        protected override void LoadQuestFromPersistent()
        {
            base.LoadQuestFromPersistent();
    
            if (persistentData != null) {
                if (persistentData.questDatas.Length > 0) {
                    for (int questIndex = 0; questIndex < persistentData.questDatas.Length; questIndex++) 
                    {
                        SportLaneQuestData data = persistentData.questDatas[questIndex];
                        if (data.questTypeId == null || data.questTypeId == string.Empty) {
                            data.questTypeId = "LaneQuestTutorialEvent";
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Experience is coins / 8 using integer division. For example, a Sportsman_1 coin cost of
        /// 40 with a goal of 1 gives 40 coins and 5 experience. There are no pins or platinum, and
        /// Fitbucks are fixed at 5.
        /// </summary>
        protected override SportLaneQuestData GenerateQuestDataFromObjectives(List<SportObjectiveData> objectives)
        {
            List<SportQuestReward> rewards = new List<SportQuestReward>();
            var possibleRewards = DataTables.instance.balanceData.Storage.Resources
                                            .Where(x => x.Value.availableAsSportLaneQuestReward)
                                            .Select(x => x.Key)
                                            .ToArray();
            var coinsReward = DataTables.instance.sportsmen.Where(p => objectives.Any(o => o.sportsmanType == p.Key)).Select(p =>
                    new
                    {
                        sportsmanType = p.Key,
                        cost = p.Value.coins,
                        goalCount = objectives.Sum(o => o.sportsmanType == p.Key ? o.iterationsGoal : 0)
                    })
                .Sum(p => p.goalCount * p.cost);
            int experienceReward = coinsReward / 8 /*obtained empirically*/;
            var resourceReward = possibleRewards[UnityEngine.Random.Range(0, possibleRewards.Length)];
            
            rewards.Add(new SportQuestReward {count = coinsReward, rewardType = SportQuestRewardType.Coin});
            rewards.Add(new SportQuestReward {count = experienceReward, rewardType = SportQuestRewardType.Experience});
            rewards.Add(new SportQuestReward {count = 1, rewardType = SportQuestRewardType.Resource, itemId = resourceReward});
            rewards.Add(new SportQuestReward {count = 5, rewardType = SportQuestRewardType.Fitbucks});
            rewards.Sort();

            return new SportLaneQuestData
            {
                questTypeId = string.Empty,
                rewards = rewards.ToArray()
            };
        }

        public override void Release()
        {
            // persistentData is set only by Start, so the handler is removed only when Start has
            // run and attached it.
            if (persistentData != null)
            {
                QuestClaimed.RemoveListener(OnQuestClaim);
            }
        }
    }
}

/*
 * Builds daily quests: it picks a quest type, fills a DailyQuestData from that type's grade config
 * in the data tables (goal, related id, exercise, equipment, coin, exp and resource rewards), and
 * wraps the data with reward modifiers through DailyQuest.Create. Create yields the starter set
 * when the player holds no quests, and otherwise yields simple quests whose complexity grows with
 * the number already held. ReCreateQuest rebuilds one quest and keeps its complexity and grade.
 * RndQuestType checks BackPack, ClaimDailyReward and VideoAd first, then draws from a cached,
 * shuffled pool that is trimmed of types already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Visitor;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    public class DailyQuestGenerator : IDailyQuestGenerator
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public Facade.LogicQuests LogicQuests { get; set; }
        [Inject] public DataTables DataTables { get; set; }
        [Inject] public IDateTime DateTime { get; set; }
        [Inject] public RewardModifiersFactory<DailyQuest> RewardModifiersFactory { get; set; }

        public int MaxDailyQuests
        {
            // One slot per entry in QuestAmountUnlocks plus one base slot, so unlocks [3, 7] give
            // 3.
            get { return questUnlocks.Count + 1; }
        }

        /// <summary>
        /// Read on every access, so complexity and type checks see whatever the quest list holds
        /// when each quest is generated.
        /// </summary>
        private List<DailyQuest> ExistingQuests { get { return LogicQuests.DailyQuests.Quests; } }
        /// <summary>
        /// ToList builds a new list on every access.
        /// </summary>
        private List<int> questUnlocks { get { return DataTables.DailyQuestSettings.QuestAmountUnlocks.ToList(); } }

        public DailyQuest ReCreateQuest(DailyQuest quest)
        {
            // A BackPack quest stays BackPack and every other type is re-rolled; complexity and
            // grade carry over from the old quest.
            var questType = quest.DailyQuestType == DailyQuestType.BackPack ? DailyQuestType.BackPack : RndQuestType();
            var newQuestData = GenerateQuestData(questType, quest.Complexity, quest.Grade);
            return DailyQuest.Create(newQuestData, RewardModifiersFactory.CreateListFor(newQuestData));
        }

        public IEnumerable<DailyQuest> Create(int count)
        {
            // With no quests yet, count is ignored and one quest is yielded per starter config at
            // complexity 0.1 and grade 0, using that config's grade-0 settings instead of a lookup
            // by type.
            if (ExistingQuests.Count == 0)
            {
                foreach (var config in DataTables.DailyQuestSettings.StartedQuestConfigs)
                {
                    var questData = GenerateQuestData(config.Type, complexity: 0.1f, grade: 0, questConfig: config.GetQuestGradeConfig(0));
                    yield return DailyQuest.Create(questData,
                        RewardModifiersFactory.CreateListFor(questData));
                }

                yield break;
            }

            // The method is an iterator, so each quest is generated only when the caller
            // enumerates it.
            for (var i = 0; i < count; i++)
            {
                yield return GenerateOneSimpleQuest();
            }
        }

        private DailyQuest GenerateOneSimpleQuest()
        {
            // Complexity is a share of the slot total: with MaxDailyQuests 3 and one existing
            // quest, (1/3)*2 ≈ 0.67, and with two existing quests it reaches 1.
            var complexity = (1f / MaxDailyQuests) * (ExistingQuests.Count + 1);
            var randType = RndQuestType();
            var questData = GenerateQuestData(randType, complexity, 0);
            var questModifiers = RewardModifiersFactory.CreateListFor(questData);
            return DailyQuest.Create(questData, questModifiers);
        }

        /// <summary>
        /// Each Multiplier entry is a [level, value] pair. The value of the lowest threshold still
        /// above the player's level is used, or 1 once every threshold is reached. For entries
        /// [5,1] and [10,2], level 7 gives 2, level 3 gives 1 and level 12 gives 1.
        /// </summary>
        private int GetMultiplier()
        {
            var playerLevel = PlayerProfile.level;
            var result = 1;
            var changeAt = int.MaxValue;
            foreach (var m in DataTables.DailyQuestSettings.Multiplier)
            {
                var lvl = m.Data[0];
                if (playerLevel < lvl && changeAt > lvl)
                {
                    changeAt = lvl;
                    result = m.Data[1];
                }
            }

            return result;
        }

        /// <summary>
        /// Each config field carries a JOp tag that says how its Data array is read; tags a field
        /// does not handle leave that field at its default.
        /// </summary>
        private DailyQuestData GenerateQuestData(DailyQuestType type, float complexity, int grade,
            DailyQuestGradeConfig questConfig = null)
        {
            var multi = GetMultiplier();
            var questData = new DailyQuestData
            {
                dailyQuestType = type,
                type = QuestType.Daily,
                complexity = complexity,
                Grade = grade
            };

            if (questConfig == null)
            {
                // Without an explicit config, the grade config is looked up from the type's
                // settings using the quest's grade.
                questConfig = DataTables.DailyQuestSettings.GetConfig(type).GetQuestGradeConfig(questData.Grade);
            }

            // The plain Goal applies unless a Range on Related picks a per-id goal below.
            var selectedGoal = questConfig.Goal;
            if (questConfig.Related != null)
            {
                switch (questConfig.Related.A)
                {
                    case JOp.Data:
                    case JOp.Level:
                        break;
                    case JOp.Random:
                        // The random exercise type is chosen for the player's level and stored as
                        // an int id.
                        questData.relatedId = (int) LogicQuests
                            .exerciseEquipSelector.GetRandomExerciseType(PlayerProfile.level);
                        break;
                    case JOp.Range:
                        // The int overload of Random.Range excludes the upper bound, so ids fall
                        // in [Data[0], Data[1]) and RelatedGoal must have an entry for each of
                        // them.
                        questData.relatedId = UnityEngine.Random.Range(
                            questConfig.Related.Data[0],
                            questConfig.Related.Data[1]);
                        selectedGoal = questConfig.RelatedGoal[questData.relatedId];
                        break;
                }
            }

            //Setup goal
            switch (selectedGoal.A)
            {
                case JOp.Data:
                    questData.iterationsGoal = selectedGoal.Data[0];
                    break;
                case JOp.Lerp:
                    // Both ends are scaled by the level multiplier, then interpolated by
                    // complexity, which Mathf.Lerp clamps to 0..1; the cast truncates. Data [10,
                    // 20], multiplier 2 and complexity 0.5 give Lerp(20, 40, 0.5) = 30.
                    questData.iterationsGoal = (int) Mathf.Lerp(
                        multi * selectedGoal.Data[0],
                        multi * selectedGoal.Data[1],
                        complexity);
                    break;
                case JOp.Range:
                    // Upper bound is exclusive here as well.
                    questData.iterationsGoal = UnityEngine.Random.Range(selectedGoal.Data[0], selectedGoal.Data[1]);
                    break;
                case JOp.Random:
                case JOp.Level:
                    break;
            }

            // This step runs after Related, so a randomly chosen exercise replaces any relatedId
            // set earlier. The Equipment step runs after it and overwrites relatedId again when it
            // sets equipment.
            if (questConfig.Exercise != null)
            {
                switch (questConfig.Exercise.A)
                {
                    case JOp.Data:
                    case JOp.Range:
                    case JOp.Lerp:
                    case JOp.Level:
                        break;
                    case JOp.Random:
                        questData.exercise = LogicQuests.exerciseEquipSelector.GetRandomExercise(PlayerProfile.level);
                        questData.relatedId = questData.exercise.id;
                        break;
                    default:
                        // Only the listed ops are accepted; any other op value throws.
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (questConfig.Equipment != null)
            {
                switch (questConfig.Equipment.A)
                {
                    case JOp.Range:
                    case JOp.Lerp:
                        break;
                    case JOp.Data:
                        // Data[0] is used as an index into estateTypes.
                        questData.equipment = DataTables.estateTypes[questConfig.Equipment.Data[0]];
                        questData.relatedId = questData.equipment.id;
                        break;
                    case JOp.Random:
                    case JOp.Level:
                        questData.equipment = LogicQuests.exerciseEquipSelector.GetRandomEquipment(PlayerProfile.level);
                        questData.relatedId = questData.equipment.id;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (questConfig.RewardCoins != null)
            {
                switch (questConfig.RewardCoins.A)
                {
                    case JOp.Lerp:
                    case JOp.Random:
                        break;
                    case JOp.Data:
                        questData.rewardCoins = questConfig.RewardCoins.Data[0];
                        break;
                    case JOp.Range:
                        questData.rewardCoins =
                            UnityEngine.Random.Range(questConfig.RewardCoins.Data[0], questConfig.RewardCoins.Data[1]);
                        break;
                    case JOp.Level:
                        // Reads the per-level table through the static instance rather than the
                        // injected DataTables. The player level is capped at the table length and
                        // treated as 1-based, so level 50 with 40 rows reads the last row.
                        var levels = Data.DataTables.instance.playerLevels;
                        var localLevel = Mathf.Min(PlayerProfile.level, levels.Length);
                        questData.rewardCoins = levels[localLevel - 1].dailyquest_coins;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (questConfig.RewardExp != null)
            {
                switch (questConfig.RewardExp.A)
                {
                    case JOp.Lerp:
                    case JOp.Random:
                        break;
                    case JOp.Data:
                        questData.rewardExp = questConfig.RewardExp.Data[0];
                        break;
                    case JOp.Range:
                        questData.rewardExp =
                            UnityEngine.Random.Range(questConfig.RewardExp.Data[0], questConfig.RewardExp.Data[1]);
                        break;
                    case JOp.Level:
                        // Same clamped, 1-based row lookup as the coin reward, reading the exp
                        // column.
                        var levels = Data.DataTables.instance.playerLevels;
                        var localLevel = Mathf.Min(PlayerProfile.level, levels.Length);
                        questData.rewardExp = levels[localLevel - 1].dailyquest_exp;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (questConfig.RewardResource != null)
            {
                // Each entry draws Amount times uniformly from its Types, and repeated picks add
                // up per type. Amount 3 with picks A, B, A gives {A: 2, B: 1}.
                foreach (var storableReward in questConfig.RewardResource)
                {
                    for (var i = 0; i < storableReward.Amount; i++)
                    {
                        var rndId = UnityEngine.Random.Range(0, storableReward.Types.Length);
                        var storableType = storableReward.Types[rndId];
                        if (storableType.IsUnknown)
                        {
                            // An unknown storable type is replaced by a Drill before it is
                            // counted.
                            storableType = new Logic.Storables.Drill();
                        }

                        if (questData.rewardResource.ContainsKey(storableType))
                        {
                            questData.rewardResource[storableType]++;
                        }
                        else
                        {
                            questData.rewardResource[storableType] = 1;
                        }
                    }
                }
            }

            return questData;
        }

        public int GetQuestsCount(int level)
        {
            // Counts the unlock levels the given level has reached. The base slot is added only
            // once at least one is reached, so unlocks [3, 7] give 2 at level 5 and 0 at level 2.
            var count = questUnlocks.Count(slotUnlockLevel => slotUnlockLevel <= level);

            if (count > 0)
            {
                return count + 1;
            }

            return count;
        }

        public int SlotUnlockLevel(int slot)
        {
            // Slots are zero-based indexes into the unlock list; a slot past its end returns -1.
            if (slot > questUnlocks.Count - 1)
            {
                return -1;
            }

            return questUnlocks[slot];
        }

        int GetTimeQuestReset(DailyQuestType questType)
        {
            return DataTables.DailyQuestSettings.GetConfig(questType).Reset;
        }

        int GetDailyQuestMinLevel(DailyQuestType quest_)
        {
            return DataTables.DailyQuestSettings.GetConfig(quest_).Level;
        }

        bool NotTimeQuestLimit(DailyQuestType type)
        {
            double time;
            if (LogicQuests.DailyQuests.LastClaimed.TryGetValue(type, out time))
            {
                // LastClaimed holds a claim time in seconds, compared with the current UTC ticks
                // converted to seconds. With Reset 3600 and a claim 4000 seconds ago, the result
                // is true.
                return TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds - time > GetTimeQuestReset(type);
            }

            //time quest, but not claimed
            return true;
        }

        /// <summary>
        /// Candidate pool kept between calls. It is filled and shuffled only when empty, and each
        /// call removes the types already held, so it shrinks until empty and is then rebuilt.
        /// </summary>
        private List<DailyQuestType> rndQuestTypes = new List<DailyQuestType>();


        /// <summary>
        /// Priority order: BackPack if none exists; ClaimDailyReward if none is active and the
        /// bonus is available; VideoAd if none is active, its min level is met and its reset time
        /// has passed.
        /// </summary>
        private DailyQuestType RndQuestType()
        {
            {
                if (!IsQuestTypeExist(DailyQuestType.BackPack))
                    return DailyQuestType.BackPack;
            }

            {
                if (!IsQuestTypeExist(DailyQuestType.ClaimDailyReward) && LogicQuests.DailyBonus.IsAvailable())
                    return DailyQuestType.ClaimDailyReward;
            }

            {
                if (!IsQuestTypeExist(DailyQuestType.VideoAd) &&
                    GetDailyQuestMinLevel(DailyQuestType.VideoAd) <= PlayerProfile.level &&
                    NotTimeQuestLimit(DailyQuestType.VideoAd))
                    return DailyQuestType.VideoAd;
            }

            if (rndQuestTypes.Count == 0)
            {
                // Casts each index from 0 to the member count minus 4 to the enum, so the last
                // three members by position never enter the pool. A type is added only when its
                // configured min level is met.
                for (int i = 0; i < Enum.GetNames(typeof(DailyQuestType)).Length - 3; ++i)
                {
                    var oldQuestType = (DailyQuestType) i;
                    if (GetDailyQuestMinLevel(oldQuestType) <= PlayerProfile.level)
                        rndQuestTypes.Add(oldQuestType);
                }

                rndQuestTypes.Shuffle();
            }

            foreach (var dailyQuest in ExistingQuests)
            {
                rndQuestTypes.Remove(dailyQuest.DailyQuestType);
            }

            if (rndQuestTypes.Count > 0)
            {
                // The picked type is not removed from the pool here; removal happens on a later
                // call, once a quest of that type exists.
                var result = rndQuestTypes[UnityEngine.Random.Range(0, rndQuestTypes.Count)];
                return result;
            }

            // Used when the pool has been emptied.
            return DailyQuestType.Exercise;
        }

        /// <summary>
        /// Any BackPack quest counts, whatever its state; other types count only while not
        /// completed and without a Timer.
        /// </summary>
        private bool IsQuestTypeExist(DailyQuestType type)
        {
            foreach (var dailyQuest in ExistingQuests)
            {
                if (type == DailyQuestType.BackPack && dailyQuest.DailyQuestType == DailyQuestType.BackPack)
                {
                    return true;
                }

                if (!dailyQuest.Completed
                    && dailyQuest.Timer == null
                    && dailyQuest.DailyQuestType == type)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

using System;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
    /// <summary>
    /// A visitor's list of objectives (exercises on given equipment, or points of one stat). Each
    /// exercise the visitor finishes advances the objectives it fits; the coins paid can be doubled
    /// once by a rewarded video. A quest with a timer waits for its visitor and can be skipped.
    /// </summary>
    public class VisitorQuestLogic : BaseQuestLogicWithObjectives<VisitorQuestLogic, VisitorQuestData, VisitorQuestObjectiveLogic, VisitorQuestObjectiveData>,
        ISkippable
    {
        [Inject] public ISkipStrategy SkipStrategy { get; set; }
        [Inject] public LogicQuests LogicQuests { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }

        /// <summary>
        /// Set by the manager when the quest is inserted; it empties the objective list.
        /// </summary>
        public Action<VisitorQuestLogic> RemoveObjectives_Callback { get; set; }

        private readonly IQuestRewardModifier<VisitorQuestLogic>[] rewardModifiers = new IQuestRewardModifier<VisitorQuestLogic>[0];

        public VisitorQuestLogic(VisitorQuestData data, IQuestRewardModifier<VisitorQuestLogic>[] modifiers) : base(data)
        {
            if (modifiers != null)
            {
                rewardModifiers = modifiers;
            }
        }

        public VisitorQuestLogic(VisitorQuestData data, VisitorQuestObjectiveData[] objectivesData, IQuestRewardModifier<VisitorQuestLogic>[] modifiers)
            : this(data, modifiers)
        {
            if (objectivesData == null)
            {
                return;
            }

            foreach (var objectiveData in objectivesData)
            {
                AddObjective(objectiveData);
            }
        }

        public int VisitorId => data.visitorId;

        /// <summary>
        /// Coins are multiplied by the active multiplier (1 until a video doubles them), then the
        /// reward modifiers run in order.
        /// </summary>
        public override QuestRewards Reward
        {
            get
            {
                var baseCoins = Objectives.Sum(o => o.CoinsReward);
                var result = new QuestRewards(
                    new CurrencyQuestRewardItem<Coins>(new Coins(baseCoins * GetActiveCoinsMultiplier())),
                    GetBaseExperienceReward());
                foreach (var modifier in rewardModifiers)
                {
                    result = modifier.ApplyChangeIfNecessaryTo(this, result);
                }
                return result;
            }
        }

        /// <summary>
        /// The highest trainer level the equipment of the exercise objectives asks for; 0 when
        /// there are only stat objectives.
        /// </summary>
        public int TrainerLevel =>
            Objectives.Where(o => o.Type == VisitorQuestType.Exercise && o.Exercise?.equipment != null)
                .Select(o => o.Exercise.equipment.trainerLevelRequirement)
                .DefaultIfEmpty(0)
                .Max();

        /// <summary>
        /// True when the quest has exercise objectives and each asks for the lowest-tier exercise
        /// of its equipment.
        /// </summary>
        public bool IsSimpleExcercises
        {
            get
            {
                var exercises = ExerciseObjectives().ToList();
                return exercises.Any() && exercises.All(exercise =>
                    exercise.equipment?.exercises == null
                    || exercise.tier <= exercise.equipment.exercises.Where(e => e != null).Select(e => e.tier).DefaultIfEmpty(exercise.tier).Min());
            }
        }

        /// <summary>
        /// True when the quest has exercise objectives and all of them are on simple equipment.
        /// </summary>
        public bool IsSimpleEquipment
        {
            get
            {
                var exercises = ExerciseObjectives().ToList();
                return exercises.Any() && exercises.All(exercise => exercise.equipment != null && exercise.equipment.IsSimple());
            }
        }

        public void AddObjective(VisitorQuestObjectiveData objectiveData)
        {
            AddObjective(new VisitorQuestObjectiveLogic(objectiveData));
        }

        /// <summary>
        /// One finished exercise advances every unfinished objective it fits: an exercise objective
        /// for that very exercise, or a stat objective the exercise trains.
        /// </summary>
        public void CompleteStep(Exercise exercise, int equipmentUpgradeLevel)
        {
            if (exercise == null)
            {
                return;
            }

            foreach (var objective in Objectives.ToList())
            {
                if (objective.Completed)
                {
                    continue;
                }

                var fits = objective.Type == VisitorQuestType.Exercise
                    ? objective.Exercise != null && objective.Exercise.id == exercise.id
                    : objective.Type == VisitorQuestType.Stats && exercise.stats != null && exercise.stats.Get(objective.ExerciseType) > 0;
                if (fits)
                {
                    objective.CompleteSteps(exercise, equipmentUpgradeLevel);
                }
            }
        }

        public bool HasUncompletedExerciseOnEquipment(int equipId)
        {
            return Objectives.Any(o => !o.Completed
                                       && o.Type == VisitorQuestType.Exercise
                                       && o.Exercise?.equipment != null
                                       && o.Exercise.equipment.id == equipId);
        }

        public bool CanUseEquipment(EstateType estateType)
        {
            return Objectives.Any(o => o.CanUseEquipment(estateType));
        }

        /// <summary>
        /// The reward plus what this equipment's upgrade would add to each objective it fits.
        /// </summary>
        public QuestRewards CalculateEstimatedRewardsForEquipment(IEquipmentInfo equipmentInfo)
        {
            var result = Reward;
            foreach (var objective in Objectives)
            {
                result = result + objective.CalculateEstimatedBonusRewardsForEquipment(equipmentInfo);
            }
            return result;
        }

        /// <summary>
        /// 1 until ActivateCoinsMultiplier; a stored value of 0 (older saves) also reads as 1.
        /// </summary>
        public int GetActiveCoinsMultiplier()
        {
            return Math.Max(1, (int) data.activeCoinsMultiplier);
        }

        /// <summary>
        /// 2 when the double-coins video is offered for this quest (the player has its level and
        /// the coins reach its minimum), otherwise 1.
        /// </summary>
        public int GetPossibleCoinsMultiplier()
        {
            var doubleCoins = DataTables.instance.RewardedVideosPlacements?.DoubleCoins;
            if (doubleCoins == null || PlayerProfile.level < doubleCoins.MinLevel)
            {
                return 1;
            }

            var coins = Objectives.Sum(o => o.CoinsReward);
            return coins >= doubleCoins.MinCoinsToStart ? 2 : 1;
        }

        public void ActivateCoinsMultiplier()
        {
            data.activeCoinsMultiplier = GetPossibleCoinsMultiplier();
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        private System.Collections.Generic.IEnumerable<Exercise> ExerciseObjectives()
        {
            return Objectives.Where(o => o.Type == VisitorQuestType.Exercise && o.Exercise != null).Select(o => o.Exercise);
        }

        #region ISkippable

        public string SkipContextTag => "VisitorQuest";

        public SkipMode SkipMode => Timer == null ? SkipMode.Disabled : SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);

        public ISkipSettings SkipSettings => LogicQuests.visitorQuests.RegenQuestSkipSettings;

        public ItemPrice SkipCost => Timer == null ? null : SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);

        public DateTime EndTime => Timer == null ? DateTime.MinValue : DateTime.UtcNow + TimeSpan.FromSeconds(Timer.SecondsToFinish);

        public float TotalTime => Timer?.SecondsTotal ?? 0f;

        public float TimeLeft => Timer?.SecondsToFinish ?? 0f;

        /// <summary>
        /// A full skip runs the timer out; a partial one moves it by the skip ratio of the time
        /// left.
        /// </summary>
        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            if (Timer == null)
            {
                return SkipResult.Failed;
            }

            var settings = customSettings ?? SkipSettings;
            var timeLeft = TimeLeft;
            var result = await SkipStrategy.TrySkipAsync(settings, timeLeft, SkipContextTag);
            switch (result)
            {
                case SkipResult.Failed:
                case SkipResult.Cancelled:
                    Debug.LogWarning(SkipContextTag + " skipping not allowed!");
                    return result;
                case SkipResult.Skipped:
                    Timer.FastForward(Timer.SecondsToFinish);
                    break;
                default:
                    Timer.FastForward(settings.SkipRatio * timeLeft);
                    break;
            }

            SaveRequested.Dispatch(SaveType.OnThisFrame);
            return result;
        }

        #endregion
    }
}

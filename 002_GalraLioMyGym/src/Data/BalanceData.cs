/*
 * Plain data holder for game balance, grouped into nested section classes with no logic of their
 * own. Every section and every list or dictionary member starts as an empty instance, so readers
 * get zeros or empty collections instead of null references. SkipSettingsBalance and
 * MovementSettings members start null. AdvertisementBalance is nested here but is no member of
 * BalanceData, so loading BalanceData never fills it.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// Game balance values, read from one JSON object whose sections and members carry these
    /// names.
    /// </summary>
    public class BalanceData
    {
        /// <summary>
        /// Example: with nothing filled, Costs.coinsToBucksRate reads 0 rather than throwing.
        /// </summary>
        public CharactersBalance Characters = new CharactersBalance();
        public EquipmentBalance Equipment = new EquipmentBalance();
        public QuestsBalance Quests = new QuestsBalance();
        public StorageBalance Storage = new StorageBalance();
        public CostsBalance Costs = new CostsBalance();
        public AgencyBalance Agency = new AgencyBalance();
        public SocialBalance Social = new SocialBalance();
        public JuiceBarBalance JuiceBar = new JuiceBarBalance();
        public ConstantsBalance Constants = new ConstantsBalance();
        public TutorialBalance Tutorial = new TutorialBalance();
        public ShopBalance Shop = new ShopBalance();
        public RoomsBalance Rooms = new RoomsBalance();
        public GameCoreBalance GameCore = new GameCoreBalance();

        public class CharactersBalance
        {
            public MovementBalance Movement = new MovementBalance();
            public TrainersBalance Trainers = new TrainersBalance();
            /// <summary>
            /// Spelled with a lower-case first letter, unlike the section members beside it; the
            /// config must use this spelling.
            /// </summary>
            public IdleSettingsBalance idleSettings = new IdleSettingsBalance();
            /// <summary>
            /// These three skip settings have no initializer and stay null unless the config
            /// supplies them.
            /// </summary>
            public SkipSettingsBalance exerciseSkipSettings;
            public SkipSettingsBalance exerciseSkipSettingsNoFree;
            public SkipSettingsBalance skipAllSkipSettings;

            public class MovementBalance
            {
                /// <summary>
                /// One MovementSettings per movement situation; all start null.
                /// </summary>
                public MovementSettings EnteringRoom;
                public MovementSettings IdleDefaultFollow;
                public MovementSettings IdleInteractionMove;
                public MovementSettings IdleMove;
                public MovementSettings MoveInQueue;
                public MovementSettings MoveToEquipmentToWork;
                public MovementSettings PasserbyWalking;
                /// <summary>
                /// These three plain floats sit beside the movement settings and are not part of
                /// any MovementSettings.
                /// </summary>
                public float followDistanceThreshold;
                public float interactionCloseEnoughDistance;
                public float temporarySpeedUpDuration;
            }

            public class TrainersBalance
            {
                public MovementSettings ClientFollow;
                public MovementSettings ClientFollowOneTime;
                public MovementSettings ClientMoveToEquipmentToWork;
                public MovementSettings TrainerMoveToClient;
                public MovementSettings TrainerMoveToEquipment;
                public float awaitNearEquipmentTime;
                public float interactionCloseEnoughDistance;
                /// <summary>
                /// Min and Max members come in pairs that bound one range each; this class neither
                /// orders nor checks them.
                /// </summary>
                public float prepareInteractionMinTime;
                public float prepareInteractionMaxTime;
                public float supportBeginCooldownTime;
                public float supportCooldownMinTime;
                public float supportCooldownMaxTime;
                /// <summary>
                /// Starts as an empty list, not null.
                /// </summary>
                public List<int> supportAnimationLoops = new List<int>();
                /// <summary>
                /// Unlike the float times around them, these are TimeSpan values, so the config
                /// must give them as time spans.
                /// </summary>
                public TimeSpan offlineTrainerActivationMinPassedTime;
                /// <summary>
                /// Offline exercise time has two ranges: a multiplier range and a range of added
                /// time.
                /// </summary>
                public float offlineExerciseMultiplyTimeMin;
                public float offlineExerciseMultiplyTimeMax;
                public TimeSpan offlineExerciseAddTimeMin;
                public TimeSpan offlineExerciseAddTimeMax;
            }

            /// <summary>
            /// Chances are per second; times are in seconds.
            /// </summary>
            public class IdleSettingsBalance
            {
                public float idleInteractionChancePerSecond;
                public float idleGreetingEmoteChancePerSecond;
                public float idleWalkChancePerSecond;
                public float idleInteractionChanceInQueuePerSecond;
                public float timeIdleUnselectedInitial;
                public float timeIdleSelectedInitial;
                public float timeIdleUnselectedToDoSomething;
                public float timeIdleUnselectedToDoNextAction;
                public float idleInteractionMinTime;
                public float idleInteractionMaxTime;
            }
        }

        public class EquipmentBalance
        {
            public UpgradesBalance Upgrades = new UpgradesBalance();
            /// <summary>
            /// Assembly and repair each have their own skip settings, both null until configured.
            /// </summary>
            public SkipSettingsBalance assemblySkipSettings;
            public SkipSettingsBalance repairSkipSettings;
            /// <summary>
            /// Selling uses two separate factors, one named for the item and one for its upgrades.
            /// </summary>
            public float sellMultiplier;
            public float sellUpgradeMultiplier;

            /// <summary>
            /// Reward multipliers indexed by equipment upgrade level (index 0: not upgraded).
            /// </summary>
            public class UpgradesBalance
            {
                /// <summary>
                /// The single default entry covers index 0, so an un-upgraded item gets multiplier
                /// 1 when the config omits the arrays. Example: with {1, 1.2, 1.5}, upgrade level 2
                /// reads 1.5. A level beyond the array's end has no entry.
                /// </summary>
                public float[] coinsRewardMultipliers = { 1f };
                public float[] experienceRewardMultipliers = { 1f };
            }
        }

        public class QuestsBalance
        {
            public DailyQuestsBalance DailyQuests = new DailyQuestsBalance();
            public LaneQuestsBalance LaneQuests = new LaneQuestsBalance();
            public VisitorQuestBalance VisitorQuests = new VisitorQuestBalance();

            public class DailyQuestsBalance
            {
                /// <summary>
                /// A level number, zero unless configured.
                /// </summary>
                public int startLevel;
                public SkipSettingsBalance questSkipSettings;
            }

            public class LaneQuestsBalance
            {
                public SkipSettingsBalance cooldownQuestSkipSettings;
            }

            public class VisitorQuestBalance
            {
                public SkipSettingsBalance regenQuestSkipSettings;
                public int simpleEquipmentLevelThreshold;
                public float sportsmanCreationChance;
                public int sportsmanCreationStartLevel;
                public int statsObjectiveFromLevel;
                public int exerciseProbability;
                /// <summary>
                /// These names are kept as written. The members with suffixes _1 and _2 pair up:
                /// two level limits and two percent thresholds.
                /// </summary>
                public int max_1_objectiveToLevel;
                public int max_2_objectivesToLevel;
                public float objectiveCountPercentThreshold_1;
                public float objectiveCountPercentThreshold_2;
                /// <summary>
                /// Starts empty, so an exercise type the config leaves out has no entry, and
                /// readers must check with TryGetValue.
                /// </summary>
                public Dictionary<ExerciseType, StatsObjectiveBalance> StatsObjectives =
                    new Dictionary<ExerciseType, StatsObjectiveBalance>();
            }

            public class StatsObjectiveBalance
            {
                /// <summary>
                /// Each stats objective carries its own coin and experience multipliers and skip
                /// cost.
                /// </summary>
                public float coinsRewardMultiplier;
                public float experienceRewardMultiplier;
                public float skipCost;
            }
        }

        public class StorageBalance
        {
            /// <summary>
            /// Resources the storage accepts; a resource missing here is refused.
            /// </summary>
            public Dictionary<StorableType, ResourceBalance> Resources = new Dictionary<StorableType, ResourceBalance>();

            public class ResourceBalance
            {
                /// <summary>
                /// The category is a plain string, not an enum.
                /// </summary>
                public string category;
                public bool availableAsSportLaneQuestReward;
            }
        }

        public class CostsBalance
        {
            /// <summary>
            /// Both rates are floats and zero unless configured.
            /// </summary>
            public float coinsToBucksRate;
            public float platinumToBucksRate;
        }

        public class AgencyBalance
        {
            /// <summary>
            /// A level number, zero unless configured.
            /// </summary>
            public int startLevel;
        }

        public class SocialBalance
        {
            /// <summary>
            /// An int reward amount named for the facebook connection.
            /// </summary>
            public int facebookConnectReward;
        }

        public class JuiceBarBalance
        {
            /// <summary>
            /// The juice order and fruit tree skip settings start null.
            /// </summary>
            public SkipSettingsBalance juiceOrderSkipSettings;
            public SkipSettingsBalance fruitTreeSkipSettings;
        }

        public class ConstantsBalance
        {
            /// <summary>
            /// Both are level numbers.
            /// </summary>
            public int showRateUsLevel;
            public int skipAllStartLevel;
        }

        public class TutorialBalance
        {
            public int levelForDetailAnalytics;
        }

        public class ShopBalance
        {
            /// <summary>
            /// Null until configured.
            /// </summary>
            public SkipSettingsBalance sportResourceItemSkipSettings;
        }

        public class RoomsBalance
        {
            /// <summary>
            /// Unlocking and expanding a room share one skip setting.
            /// </summary>
            public SkipSettingsBalance unlockOrExpandSkipSettings;
        }

        public class GameCoreBalance
        {
            /// <summary>
            /// A TimeSpan, like the offline trainer times.
            /// </summary>
            public TimeSpan reloadGamePauseTime;
        }

        /// <summary>
        /// Read on its own from its own config key.
        /// </summary>
        public class AdvertisementBalance
        {
            /// <summary>
            /// An int level threshold and a string placement name, both left at defaults unless
            /// configured.
            /// </summary>
            public int skipsStartLevel;
            public string placementTVBox;
            public int enableOnTVLevel;
        }
    }
}

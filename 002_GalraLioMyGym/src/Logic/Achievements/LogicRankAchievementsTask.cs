/*
 * Tracks progress on one rank achievement task. It wraps a RankAchievementsTaskData record and
 * decides completion by comparing the task goal with either a stored step counter or a live figure
 * read from the injected managers. Callers report progress through CompleteSteps. That method adds
 * steps only for Iteration tasks and then, if the task counts as completed, hands this object to
 * the callback given to the constructor. GetCurrentLevel maps each achievement type to a value
 * from rooms, profile, storage, sportsmen, equipment or the juice bar. The injected properties
 * must be set before GetCurrentLevel runs, and completed calls it for BuyEquip and non-Iteration
 * tasks.
 */
using System;
using GalraLio;
using GalraLio.MyGym.Data;
using RankAchievement = GalraLio.MyGym.Data.RankAchievement;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.DailyBonus;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Achievements
{
    public class LogicRankAchievementsTask
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IStorage Storage { get; set; }

        [Inject]
        public LogicQuests LogicQuests { get; set; }

        [Inject]
        public LogicSportsmen LogicSportsmen { get; set; }

        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }

        /// <summary>
        /// Receives this task whenever a completion check passes. If it is null, OnComplete only
        /// logs an error.
        /// </summary>
        public Action<LogicRankAchievementsTask> OnComplete_Callbak;

        public RankAchievementsTaskData data { get; private set; }
        
        /// <summary>
        /// Recomputed on every read. For BuyEquip it can also write stepsCompleted as a side
        /// effect.
        /// </summary>
        public bool completed   => GetCompleted();
        public bool claimed {
            get { return data.claimed; }
            // Any assignment, false included, stores true, so the flag cannot be cleared through
            // this property.
            set {
                data.claimed = true;
            }
        }
        public bool completedAndClaimed   => completed && claimed;
        public RankAchievement.RankAchievementType type => data.task.type;
        public int id => data.task.id;
        public string parameter { get; set; }
        /// <summary>
        /// Never below 1. For example, a configured reward of 0 or -3 yields 1.
        /// </summary>
        public int reward => Math.Max(data.task.reward,1);
        

        public LogicRankAchievementsTask(RankAchievementsTaskData data, Action<LogicRankAchievementsTask> OnComplete)
        {
            this.data = data;
            OnComplete_Callbak = OnComplete;
        }

        /// <summary>
        /// BuyEquip is checked first and caches the live count into stepsCompleted once it reaches
        /// the goal. Later reads then stay complete even if the count drops. For example, with goal
        /// 3 and count 3, stepsCompleted becomes 3; if the count later falls to 2, 3 &lt;= 3 still
        /// returns true.
        /// </summary>
        private bool GetCompleted()
        {
            int goal = data.task.goal;

            if (data.task.type == RankAchievement.RankAchievementType.BuyEquip)
            {
                if (goal <= GetCurrentLevel())
                {
                    data.stepsCompleted = GetCurrentLevel();
                    return true;
                }

                return goal <= data.stepsCompleted;
            }

            // For every other type, a goal of zero or less never completes. Iteration tasks
            // compare the goal with stored steps, and all others compare it with the live level.
            if (goal > 0)
            {
                if (data.type == RankAchievementsTaskData.TaskType.Iteration)
                {
                    if (goal <= data.stepsCompleted)
                    {
                        return true;
                    }
                }
                else
                {
                    if (goal <= GetCurrentLevel())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For non-Iteration tasks the step count is ignored, and the call only re-checks
        /// completion. Once the task is complete, each further call fires the callback again, since
        /// nothing here records that it already fired.
        /// </summary>
        public void CompleteSteps(int steps)
        {
            if (data.type == RankAchievementsTaskData.TaskType.Iteration)
            {
                data.stepsCompleted += steps;
            }

            if (completed)
            {
                OnComplete();
            }
        }

        /// <summary>
        /// Re-reads completed rather than trusting the caller, and logs an error instead of firing
        /// when the check fails.
        /// </summary>
        private void OnComplete()
        {
            if (completed)
            {
                if (OnComplete_Callbak != null)
                {
                    OnComplete_Callbak(this);
                }
                else
                {
                    Debug.LogError("LogicRankAchievementsTask OnComplete_Callbak == null");
                }
            }
            else
            {
                Debug.LogError("trying to comple uncompleted rank achievement task");
            }
        }

        /// <summary>
        /// Returns the live figure compared against the goal. Types not listed give 0, so a
        /// non-Iteration task of such a type never completes.
        /// </summary>
        public int GetCurrentLevel()
        {
            var type = this.type;
            switch (type)
            {
                case RankAchievement.RankAchievementType.ExpandGym:
                    // Offset by 5, so an ExpandLevel of 7 counts as 2. Levels below 5 give
                    // negative values.
                    return (GetRoomExpandStage(Data.Room.RoomType.Training) - 5);

                case RankAchievement.RankAchievementType.ReachLevel:
                    return PlayerProfile.level;

                case RankAchievement.RankAchievementType.ReachStyle:
                    return GetRoomStyle(Data.Room.RoomType.Training);

                case RankAchievement.RankAchievementType.GetDailyBonusDay:
                    return GetDailyBonusDay();

                case RankAchievement.RankAchievementType.ExpandStorage:
                    return GetStorageCapacity();
                
                case RankAchievement.RankAchievementType.OpenSportClub:
                    // Reduced to a flag: any positive sport room expand level counts as 1.
                    return GetRoomExpandStage(Data.Room.RoomType.Sport) <= 0 ? 0 : 1;
                                    
                case RankAchievement.RankAchievementType.OpenSportRoom:
                    return GetRoomExpandStage(Data.Room.RoomType.Sport);

                case RankAchievement.RankAchievementType.ExpandSportbench:
                    return GetSportsmenCapacity();

                case RankAchievement.RankAchievementType.BuyEquip:
                    
                    // The task id is used as the estate type id. Training equipment is counted
                    // first, and sport equipment is counted only when that gives 0.
                    var equipLevel = GetEquipCount(id);
                    if(equipLevel == 0)
                        equipLevel = GetEquipCount(id,EstateType.Subtype.Sport);

                    return equipLevel;

                case RankAchievement.RankAchievementType.BuyEquipTotal:
                    // An id of -1 goes straight to the equipment manager and skips the estate-type
                    // table lookup.
                    return GetEquipCount(-1);

                case RankAchievement.RankAchievementType.BuyDecorTotal:
                    var decor = GetEquipCount(-1, EstateType.Subtype.Decor);
                    var actDecor = GetEquipCount(-1, EstateType.Subtype.ActiveDecor);
                    return decor + actDecor;
                    
                case RankAchievement.RankAchievementType.BuyTree:
                    return GetTreeAvailability(id) ? 1 : 0;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Ids missing from the estate type table count as 0. For the Sport subtype, equipment in
        /// the Locked state is subtracted; for example, 4 owned with 1 locked gives 3.
        /// </summary>
        private int GetEquipCount(int id, EstateType.Subtype type = EstateType.Subtype.Training)
        {
            if (id == -1)
            {
                return EquipmentManager.GetEquipmentsCount(id, type);
            }

            if (DataTables.instance.estateTypes.ContainsKey(id))
            {
                if (type == EstateType.Subtype.Sport)
                {
                    var allCount = EquipmentManager.GetEquipmentsCount(id, type);
                    var limitedCount = EquipmentManager.GetEquipmentsCount(id, type, state: EquipmentState.Locked);
                    return allCount - limitedCount;
                }

                return EquipmentManager.GetEquipmentsCount(id, type);
            }

            return 0;
        }

        private int GetRoomExpandStage(Data.Room.RoomType room)
        {
            return RoomManager.Get(room).ExpandLevel;
        }

        private int GetRoomStyle(Data.Room.RoomType room)
        {
            RoomCapacity roomCapacity = RoomManager.RoomCapacity;
            // Sums the room's style points and converts the total to a style level.
            return roomCapacity.GetStyleLevel(roomCapacity.GetTotalStylePoints(room));
        }

        private int GetDailyBonusDay()
        {
            DailyBonusLogic dailyBonus = LogicQuests.DailyBonus;
            // Reports day 0 while the daily bonus is not yet available at the player's level.
            if (!dailyBonus.IsAvailableByLevel())
                return 0;
            return dailyBonus.currentDay;
        }

        private int GetStorageCapacity()
        {
            return Storage.Capacity;
        }

        private int GetSportsmenCapacity()
        {
            return LogicSportsmen.GetSportsmenCapacity();
        }

        private bool GetTreeAvailability(int idx)
        {
            return LogicJuiceBar.IsTreeAvailable(idx);
        }
    }
}

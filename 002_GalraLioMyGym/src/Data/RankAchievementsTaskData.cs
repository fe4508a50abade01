/*
 * Saved progress for one rank achievement task. Json.NET uses opt-in members, so only task,
 * stepsCompleted and claimed are serialized. The type property classifies the task as Level or
 * Iteration by looking up its achievement type in a static table filled by the first constructor
 * call; every type missing from that table counts as Iteration.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalraLio.MyGym.Data
{
    [JsonObject( MemberSerialization.OptIn )]
    public class RankAchievementsTaskData
    {
        [JsonProperty ]
        public RankAchievement.RankAchievementTableData task;

        [JsonProperty]
        public int stepsCompleted;

        [JsonProperty]
        public bool claimed;

        /// <summary>
        /// Shared by all instances and filled once; only key presence is read, so the true values
        /// themselves are never checked.
        /// </summary>
        private static Dictionary<RankAchievement.RankAchievementType, bool> levelTasks = new Dictionary<RankAchievement.RankAchievementType, bool>();

        public enum TaskType
        {
            Level,
            Iteration,
        }

        public RankAchievementsTaskData()
        {
            InitLevelTasks();
        }

        /// <summary>
        /// The Count guard stops later constructions from calling Add with keys already present,
        /// which would throw.
        /// </summary>
        private void InitLevelTasks()
        {
            if ( levelTasks.Count > 0 )
                return;
            levelTasks.Add( RankAchievement.RankAchievementType.ExpandGym, true );
            levelTasks.Add( RankAchievement.RankAchievementType.ReachLevel, true );
            levelTasks.Add( RankAchievement.RankAchievementType.ReachStyle, true );
            levelTasks.Add( RankAchievement.RankAchievementType.GetDailyBonusDay, true );
            levelTasks.Add( RankAchievement.RankAchievementType.ExpandStorage, true );
            levelTasks.Add( RankAchievement.RankAchievementType.OpenSportClub, true );
            levelTasks.Add( RankAchievement.RankAchievementType.OpenSportRoom, true );
            levelTasks.Add( RankAchievement.RankAchievementType.ExpandSportbench, true );
            levelTasks.Add( RankAchievement.RankAchievementType.BuyEquip, true );
            levelTasks.Add( RankAchievement.RankAchievementType.BuyEquipTotal, true );
            levelTasks.Add( RankAchievement.RankAchievementType.BuyDecorTotal, true );
            levelTasks.Add( RankAchievement.RankAchievementType.BuyTree, true );
        }

        public TaskType type
        {
            get
            {
                // task must be set before this is read; for example, ReachLevel gives Level, and
                // any type not added above gives Iteration.
                if ( levelTasks.ContainsKey( task.type ) )
                    return TaskType.Level;

                return TaskType.Iteration;
            }

        }
    }
}

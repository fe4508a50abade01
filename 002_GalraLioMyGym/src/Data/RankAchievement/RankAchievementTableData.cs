/*
 * Plain rows for rank achievements: rank, type, goal, id, reward and a parameter string. A second
 * class holds the social service achievement ids, and a third holds a named reward. RankAchievment
 * has no members.
 */
namespace GalraLio.MyGym.Data.RankAchievement
{
    public class RankAchievementTableData
    {
        public int rank;
        public RankAchievementType type;
        public int goal;
        public int id;
        public int reward;
        public string parameter;
    }

    public class RankAchievementTableDataSocial
    {
        public string gameCenterID;
        public string googlePlayID;
        public string gameCircleID;
    }

    public class RankReward
    {
        public int reward;
        public string name;
    }

    public class RankAchievment
    {
    }
}

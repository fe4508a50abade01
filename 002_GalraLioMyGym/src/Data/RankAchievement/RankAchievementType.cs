/*
 * Lists the counters that rank achievements track: player progress, earnings, purchases, fruit and
 * juice, daily activity and ads, gym expansion, and the sport club. Members take implicit values
 * in declaration order, so inserting or reordering members changes the number behind every later
 * one.
 */
namespace GalraLio.MyGym.Data.RankAchievement
{
    /// <summary>
    /// What a rank achievement counts.
    /// </summary>
    public enum RankAchievementType
    {
        ReachLevel,
        ReachStyle,
        EarnCoins,
        TrainVisitors,
        BuyEquip,
        BuyEquipTotal,
        BuyDecorTotal,
        BuyTree,
        HarvestFruits,
        MakeJuice,
        CompleteJuiceQuest,
        CompleteDailyActivitiesTotal,
        GetDailyBonusDay,
        WatchAd,
        ExpandGym,
        ExpandStorage,
        ExpandSportbench,
        OpenSportClub,
        OpenSportRoom,
        BuySportResource,
        BuySportsmen,
        SellSportsmen,
        TrainSportsmen,
        CompleteLaneQuest,
    }
}

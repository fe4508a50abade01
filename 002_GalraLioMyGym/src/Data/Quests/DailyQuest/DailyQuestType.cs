namespace GalraLio.MyGym.Data.Quests.DailyQuest
{
    /// <summary>
    /// The generator draws random quests from the values before the last three (BackPack,
    /// ClaimDailyReward, VideoAd), which it places by their own rules; keep those three last.
    /// </summary>
    public enum DailyQuestType
    {
        Exercise,
        ExerciseTier,
        ExerciseTotal,
        Equipment,
        BuyEquip,
        Stats,
        VisitorQuest,
        BackPack,
        ClaimDailyReward,
        VideoAd,
    }
}

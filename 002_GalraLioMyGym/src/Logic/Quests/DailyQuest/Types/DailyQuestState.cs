namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public enum DailyQuestState
    {
        New,
        InProgress,
        ReadyToClaim,
        Cooldown,
    }
}

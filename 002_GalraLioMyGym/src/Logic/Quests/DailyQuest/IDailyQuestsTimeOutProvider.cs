namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    /// <summary>
    /// Seconds a daily quest slot waits before a new quest, after a claim or after a delete.
    /// </summary>
    public interface IDailyQuestsTimeOutProvider
    {
        float GetTimeOutAfter(DailyQuest quest);
        float GetTimeOutAfterDelete(DailyQuest quest);
    }
}

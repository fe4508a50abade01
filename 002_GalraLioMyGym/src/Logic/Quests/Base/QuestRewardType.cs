namespace GalraLio.MyGym.Logic.Quests.Base
{
    /// <summary>
    /// Kind of a quest's reward line, one per reward item kind (CurrencyQuestRewardItem,
    /// ExpQuestRewardItem, ResourceQuestRewardItem); the visitor quest save records it.
    /// </summary>
    public enum QuestRewardType
    {
        Currency,
        Exp,
        Resource,
    }
}

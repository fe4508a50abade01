namespace GalraLio.MyGym.Logic.Quests.Base
{
    /// <summary>
    /// One line of a quest's reward; items of the same kind combine into one.
    /// </summary>
    public interface IQuestRewardItem
    {
        bool MayBeCombinedWith(IQuestRewardItem another);
        IQuestRewardItem CombineWith(IQuestRewardItem another);
    }
}

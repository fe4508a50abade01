using GalraLio.MyGym.Logic.Quests.Base;

namespace GalraLio.MyGym.Logic.Quests.Visitor
{
    /// <summary>
    /// Changes a quest's rewards, e.g. adds holiday currency while an event runs; returns the
    /// rewards unchanged when it does not apply.
    /// </summary>
    public interface IQuestRewardModifier<in TQuest>
    {
        QuestRewards ApplyChangeIfNecessaryTo(TQuest quest, QuestRewards accumulatedResult);
    }
}

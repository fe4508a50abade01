using GalraLio.MyGym.Logic.Quests.DailyQuest;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
    /// <summary>
    /// A card of the daily quests window, open or locked; a card follows its quest when the quest
    /// is replaced.
    /// </summary>
    public interface IDailyQuestPanelViewModel
    {
        void OnDailyQuestReplaced(DailyQuest oldOne, DailyQuest newOne);
    }
}

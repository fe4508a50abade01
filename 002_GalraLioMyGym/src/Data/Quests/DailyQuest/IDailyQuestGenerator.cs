/*
 * Decides how many daily quests a level allows and the level for each slot. Builds fresh quests in
 * bulk or a replacement for one.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Data.Quests.DailyQuest
{
    public interface IDailyQuestGenerator
    {
        int MaxDailyQuests { get; }
        int GetQuestsCount(int level);
        int SlotUnlockLevel(int slot);
        global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest ReCreateQuest(global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest quest);
        IEnumerable<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest> Create(int count);
    }
}

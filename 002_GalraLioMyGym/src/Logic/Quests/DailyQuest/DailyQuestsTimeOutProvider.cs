/*
 * Gives how long a daily quest waits before the next one: no delay for backpack quests, the
 * configured quest cooldown for every other type, and the discard cooldown for a deleted quest of
 * any type. Both values are read from DataTables.instance.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Core.Content;
using UnityEngine;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    public class DailyQuestsTimeOutProvider : IDailyQuestsTimeOutProvider
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        public float GetTimeOutAfter(DailyQuest quest)
        {
            // Returns 0f for a backpack quest whatever the settings hold.
            return quest.DailyQuestType == DailyQuestType.BackPack ? 0f : DataTables.instance.DailyQuestSettings.QuestCooldown;
        }
        
        public float GetTimeOutAfterDelete(DailyQuest quest)
        {
            // Quest type plays no part here; every discarded quest gets the same value.
            return DataTables.instance.DailyQuestSettings.DiscardQuestCooldown;
        }
    }
}

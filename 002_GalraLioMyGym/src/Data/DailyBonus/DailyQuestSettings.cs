/*
 * Holds the global daily quest timings and unlock amounts, and the quest configurations looked up
 * by type.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Quests;

namespace GalraLio.MyGym.Data.DailyBonus
{
    [Serializable]
    public class DailyQuestSettings
    {
        public int TimeLimit;

        public int QuestCooldown;

        public int DiscardQuestCooldown;

        public int[] QuestAmountUnlocks;

        public JMath[] Multiplier;

        public DailyQuestConfig[] QuestConfigs;

        public DailyQuestConfig[] StartedQuestConfigs;

        /// <summary>
        /// Returns the first config of the given type, or null when none matches. QuestConfigs
        /// itself must not be null.
        /// </summary>
        public DailyQuestConfig GetConfig(Quests.DailyQuest.DailyQuestType type) {
            return QuestConfigs.FirstOrDefault(config => config.Type.Equals(type));
        }
    }
}

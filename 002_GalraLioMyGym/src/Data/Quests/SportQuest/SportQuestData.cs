/*
 * Base for saved sport quests. It holds a quest type id and a reward array; both default to empty
 * values rather than null, and the base type is fixed to Sport. Rewards compare only by the
 * integer value of their reward type, so sorting orders them by that value and leaves item and
 * count out.
 */
using Newtonsoft.Json;
using System;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.DataProcessing.CSV;

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
    public abstract class SportQuestData : BaseQuestData
    {
        [JsonProperty]
        public string questTypeId = string.Empty;

        [JsonProperty]
        public SportQuestReward[] rewards = new SportQuestReward[0];

        public SportQuestData() : base(QuestType.Sport)
        {
            this.questTypeId = string.Empty;
        }
    }

    public struct SportQuestReward : IComparable<SportQuestReward>
    {
        public SportQuestRewardType rewardType;
        public StorableType itemId;
        public int count;

        public int CompareTo(SportQuestReward other)
        {
            return (int)rewardType - (int)other.rewardType;
        }
    }
}

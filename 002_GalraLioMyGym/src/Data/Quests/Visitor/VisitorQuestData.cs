/*
 * Saved quest for one visitor, found by visitorId. The type is fixed to Visitor, and the quest
 * also stores a coin multiplier.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Quests.Visitor
{
    [JsonObject(MemberSerialization.OptIn, IsReference = true)]
    public class VisitorQuestData : BaseQuestData
    {
        [JsonProperty]
        public int visitorId;

        [JsonProperty]
        public float activeCoinsMultiplier;

        public VisitorQuestData(int visitorId) : base(QuestType.Visitor)
        {
            this.visitorId = visitorId;
        }
    }
}

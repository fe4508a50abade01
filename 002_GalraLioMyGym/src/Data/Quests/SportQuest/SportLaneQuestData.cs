/*
 * Sport quest that also saves a claimed flag.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data.Quests.SportQuest
{
    public class SportLaneQuestData : SportQuestData
    {
        [JsonProperty]
        public bool isQuestClaimed;
    }
}

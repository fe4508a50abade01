/*
 * Upgrades a version-27 save to 28 in the DailyQuests component. It renames the quest type key
 * DailyQuest to BackPack, both in the lastClaimed map and in each quest entry's dailyQuestType. It
 * also turns each quest's rewardResource string into an object that maps that resource name to 1.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    
    
    public class DailyTypeConvertor : IncrementalSaveConverter
    {
        private const string ObsoleteNameType = "DailyQuest";
        private const string NewestNameType = "BackPack";
        
        public override int GoalVersion => 28;

        protected override bool CanConvertFromVersion(int version)
        {
            return version == 27;
        }

        protected override void ConvertInternal(JObject jObject)
        {
            // The map is rebuilt into a new object in the same key order. Only the DailyQuest key
            // is renamed. If BackPack is also present, Add meets a duplicate name and throws.
            if (jObject["DailyQuests"]?["lastClaimed"] is JObject lastClaimed)
            {
                var newDict = new JObject();
                foreach (var kvp in lastClaimed)
                {
                    newDict.Add(kvp.Key.Equals(ObsoleteNameType) ? NewestNameType : kvp.Key, kvp.Value);
                }

                jObject["DailyQuests"]["lastClaimed"] = newDict;
            }
            
            if (jObject["DailyQuests"]?["questsData"] is JArray questsData)
            {
                foreach (var token in questsData)
                {
                    if (token["dailyQuestType"].Value<string>().Equals(ObsoleteNameType))
                    {
                        token["dailyQuestType"] = NewestNameType;
                    }
                    // For example, "Gems" becomes {"Gems": 1}, while null or empty becomes {}.
                    var rewardResource = token["rewardResource"].Value<string>();
                    if (!string.IsNullOrEmpty(rewardResource))
                    {
                        token["rewardResource"] = new JObject {{rewardResource, 1}};
                    }
                    else
                    {
                        token["rewardResource"] = new JObject();
                    }
                }
            }
        }
    }
}

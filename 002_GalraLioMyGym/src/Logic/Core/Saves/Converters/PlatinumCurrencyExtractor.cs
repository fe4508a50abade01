/*
 * Converts a version-22 save to 23. ExtractResource moves the Platinum amount out of
 * PlayerProfile.storageData.resources into its own Wallet account. ConvertLaneRewards then retags
 * lane-quest rewards of type Resource with itemId Platinum as reward type Platinum.
 */
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    public class PlatinumCurrencyExtractor : IncrementalSaveConverter
    {
        protected override bool CanConvertFromVersion(int version)
        {
            return version == 22;
        }

        public override int GoalVersion => 23;
        
        protected override void ConvertInternal(JObject jObject)
        {
            ExtractResource(jObject);
            ConvertLaneRewards(jObject);
        }

        private void ConvertLaneRewards(JObject jObject)
        {
            
            // Saves without lane quest data are left as they are. Each quest must have a rewards
            // array.
            if (!(jObject["LaneQuestPersistentData"]?["questDatas"] is JArray questDatas)) return;
            foreach (var token in questDatas)
            {
                foreach (var rewardToken in (JArray) token["rewards"])
                {
                    if (rewardToken["rewardType"].Value<string>() == "Resource" &&
                        rewardToken["itemId"].Value<string>() == "Platinum")
                    {
                        rewardToken["rewardType"] = "Platinum";
                    }
                }
            }
        }

        /// <summary>
        /// The new account is inserted right after the first one. When Wallet.accounts is missing,
        /// nothing is added. When the array exists, it must hold at least one entry.
        /// </summary>
        private static void ExtractResource(JObject jObject)
        {
            const string curName = "Platinum";
            var previousResourcesToken = jObject["PlayerProfile"]?["storageData"]?["resources"]?[curName];
            // A missing Platinum resource still yields a wallet account with amount 0.
            var amount = previousResourcesToken?.Value<int>() ?? 0;
            // The value's Parent is its property, so this deletes the Platinum key from resources.
            previousResourcesToken?.Parent.Remove();
            (jObject["Wallet"]?["accounts"] as JArray)
                              ?.First.AddAfterSelf(new JObject(
                                  new JProperty("currency", curName),
                                  new JProperty("amount", amount)
                              ));
        }
    }
}

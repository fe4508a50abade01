using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// Business logic parameters for SkipSettings: cost of skipping time, free skip threshold, skip ratio, skip by ad parameter.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class SkipSettingsBalance
    {
        /// <summary>
        /// Json.NET sets these readonly fields by reflection. Without deserialization they stay at
        /// zero or null.
        /// </summary>
        [JsonProperty]
        public readonly float skipCostPerMinute;
        [JsonProperty]
        public readonly float freeSkipThreshold;
        [JsonProperty]
        public readonly float advertisementSkipThreshold;
        [JsonProperty]
        public readonly float skipRatio;
        [JsonProperty]
        public readonly string skipForAdvertisementPlacement;
        [JsonProperty]
        public readonly float param1;
    }
}

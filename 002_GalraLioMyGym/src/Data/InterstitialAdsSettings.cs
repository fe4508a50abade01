/*
 * Interstitial ad timing read from JSON: a start level, then three cooldowns, where the first two
 * are each paired with an end level. The third cooldown has no end level of its own. Setters are
 * private, so only deserialization fills them.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class InterstitialAdsSettings
    {
        [JsonProperty( "startLevel" )] 
        public int StartLevel { get; private set; }

        [JsonProperty( "cooldownForPeriodOne" )] 
        public int CooldownForPeriodOne { get; private set; }

        [JsonProperty( "endOfPeriodOneLevel" )]
        public int EndOfPeriodOneLevel { get; private set; }

        [JsonProperty( "cooldownForPeriodTwo" )] 
        public int CooldownForPeriodTwo { get; private set; }

        [JsonProperty( "endOfPeriodTwoLevel" )]
        public int EndOfPeriodTwoLevel { get; private set; }

        [JsonProperty( "cooldownForPeriodThree" )] 
        public int CooldownForPeriodThree { get; private set; }
    }
}

/*
 * Placement settings for the level-up reward, adding separate integer multipliers for currency and
 * for resources.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class LevelUpReward : PlacementConfig
    {
        [JsonProperty( "multiplierCurrency" )] 
        public int MultiplierCurrency { get; set; }
        
        [JsonProperty( "multiplierResource" )] 
        public int MultiplierResource { get; set; }
    }
}

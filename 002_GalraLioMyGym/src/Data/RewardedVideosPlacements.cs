/*
 * Root of the rewarded video placement settings. It is itself a PlacementConfig and nests one
 * typed placement per feature, each under its own JSON key. IdleTrainerReward has a private
 * setter, so only deserialization sets it.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class RewardedVideosPlacements : PlacementConfig
    {
        [JsonProperty( "tvBox" )]
        public TvBox TvBox { get; set; }
        
        [JsonProperty( "dailyQuestWindow" )]
        public DailyQuestWindow DailyQuestWindow { get; set; }
        
        [JsonProperty( "wheelOfFortune" )]
        public WheelOfFortune WheelOfFortune { get; set; }
        
        [JsonProperty( "doubleCoins" )]
        public DoubleCoins DoubleCoins { get; set; }
        
        [JsonProperty( "levelUpReward" )]
        public LevelUpReward LevelUpReward { get; set; }
        
        [JsonProperty( "idleTrainerReward" )]
        public IdleTrainerReward IdleTrainerReward { get; private set; }
    }
}

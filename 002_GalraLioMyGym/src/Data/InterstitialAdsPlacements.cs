/*
 * Groups the interstitial ad placements for friend visits, daily quest claims and achievement
 * claims, each keyed in JSON by its own property name.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class InterstitialAdsPlacements
    {
        [JsonProperty( "FriendVisit" )]
        public PlacementConfig FriendVisit { get; set; }
        
        [JsonProperty( "DailyQuestClaim" )]
        public PlacementConfig DailyQuestClaim { get; set; }
        
        [JsonProperty( "AchievementClaim" )]
        public PlacementConfig AchievementClaim { get; set; }
    }
}

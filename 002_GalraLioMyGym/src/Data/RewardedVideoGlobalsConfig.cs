/*
 * Rewarded video limits read from JSON: a start level and an end level for period one, then, for
 * each of two periods, a view count, a separate view count for payers, and a reset time. Setters
 * are private, so values come only from deserialization.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class RewardedVideoGlobalsConfig
    {
        [JsonProperty( "startLevel" )] 
        public int StartLevel { get; private set; }

        [JsonProperty( "endOfPeriodOneLevel" )]
        public int EndOfPeriodOneLevel { get; private set; }

        [JsonProperty( "viewsForPeriodOne" )]
        public int ViewsForPeriodOne { get; private set; }
        
        [JsonProperty( "viewsForPeriodOne_payers" )] 
        public int ViewsForPeriodOnePayers { get; private set; }

        [JsonProperty( "resetTimeForPeriodOne" )] 
        public int ResetTimeForPeriodOne { get; private set; }

        [JsonProperty( "viewsForPeriodTwo" )] 
        public int ViewsForPeriodTwo { get; private set; }
        
        [JsonProperty( "viewsForPeriodTwo_payers" )] 
        public int ViewsForPeriodTwoPayers { get; private set; }

        [JsonProperty( "resetTimeForPeriodTwo" )] 
        public int ResetTimeForPeriodTwo { get; private set; }
        
    }
}

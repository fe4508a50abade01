/*
 * Placement settings for the wheel of fortune, adding a view count and a reset value read from
 * JSON.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class WheelOfFortune : PlacementConfig
    {
        [JsonProperty( "views" )] 
        public int Views { get; set; }
        
        [JsonProperty( "reset" )] 
        public int Reset { get; set; }
    }
}

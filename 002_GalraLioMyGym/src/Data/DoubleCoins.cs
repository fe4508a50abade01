/*
 * Placement settings that add a minimum coin count, read from minCoinsToStart.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class DoubleCoins : PlacementConfig
    {
        [JsonProperty( "minCoinsToStart" )] 
        public int MinCoinsToStart { get; set; }
    }
}

/*
 * Placement settings for the TV box, adding an integer reward read from JSON.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class TvBox : PlacementConfig
    {
        [JsonProperty( "reward" )]
        public int Reward { get; set; }
    }
}

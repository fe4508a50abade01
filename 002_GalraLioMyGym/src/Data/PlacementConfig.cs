/*
 * Base placement settings read from JSON: a placement string and a minimum level, shared by the
 * placement types that derive from it.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class PlacementConfig
    {
        [JsonProperty( "placementStr" )]
        public string PlacementStr { get; set; }

        [JsonProperty( "minLevel" )] 
        public int MinLevel { get; set; }
    }
}

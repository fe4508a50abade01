/*
 * Placement settings for the daily quest window, adding an integer reset value.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public class DailyQuestWindow : PlacementConfig
    {
        [JsonProperty( "reset" )] 
        public int Reset { get; set; }
    }
}

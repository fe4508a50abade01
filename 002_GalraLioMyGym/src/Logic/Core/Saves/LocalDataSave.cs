/*
 * JSON shape of the local id file; the explicit property names are what Save writes and TryRestore
 * reads.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    public class LocalDataSave
    {
        [JsonProperty("ClientId")]
        public string ClientId { get; set; }

        [JsonProperty("ProfileId")]
        public string ProfileId { get; set; }
    }
}

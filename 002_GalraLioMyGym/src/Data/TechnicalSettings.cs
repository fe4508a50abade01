using Newtonsoft.Json;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// Technical switches, read from JSON.
    /// </summary>
    [JsonObject]
    public class TechnicalSettings
    {
        [JsonProperty("send_ad_ecpm_to_firebase")]
        public bool SendAdEcpmToFirebase { get; private set; }
    }
}

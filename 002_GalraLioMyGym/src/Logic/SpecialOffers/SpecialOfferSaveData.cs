/*
 * Persisted record of one offer: its info, its state and whether an in-app purchase is pending.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOfferSaveData
    {
        [JsonProperty("info")]
        public SpecialOfferInfo OfferInfo { get; set; }

        [JsonProperty("state")]
        public SpecialOfferState State { get; set; }

        [JsonProperty("pending")]
        public bool PendingIAP { get; set; }
    }
}

/*
 * Holds one bank shop tuning value, read from JSON under the key oneTimeOfferCoefficient.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
    [JsonObject]
    public sealed class BankShopConfig
    {
        [JsonProperty("oneTimeOfferCoefficient")]
        public float OneTimeOfferCoefficient { get; private set; }
    }
}

using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.Sport
{
    /// <summary>
    /// Sport resource shop entry, read from JSON. Bucks is the flat price of a missing unit.
    /// </summary>
    [JsonObject]
    public class SportResourceConfig : IHasPriceConfig
    {
        [JsonProperty("id")]
        public StorableType Id { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("price")]
        public ItemPriceConfig PriceConfig { get; private set; }

        [JsonProperty("bucks")]
        public int Bucks { get; private set; }

        [JsonProperty("unlock_time_seconds")]
        public float UnlockTimeSeconds { get; private set; }
    }
}

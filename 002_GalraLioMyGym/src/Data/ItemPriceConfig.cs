using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// A configured price, read from JSON such as
    /// {"level": 3, "currencies": {"Coins": 100}, "resources": {"brick": 2}}. Currencies stays
    /// empty until PostDeserialize turns the configured amounts into currency objects.
    /// </summary>
    [JsonObject]
    public class ItemPriceConfig
    {
        [JsonProperty("level")]
        public int Level { get; private set; }

        [JsonProperty("currencies")]
        public Dictionary<CurrencyType, int> Amounts { get; private set; } = new Dictionary<CurrencyType, int>();

        [JsonProperty("resources")]
        public Dictionary<StorableType, int> Resources { get; private set; }

        [JsonIgnore]
        public List<ICurrency> Currencies { get; private set; } = new List<ICurrency>();

        public void PostDeserialize(Func<CurrencyType, int, ICurrency> create)
        {
            Currencies = (Amounts ?? new Dictionary<CurrencyType, int>())
                .Select(pair => create(pair.Key, pair.Value))
                .ToList();
        }
    }

    public interface IHasPriceConfig
    {
        ItemPriceConfig PriceConfig { get; }
    }

    public interface IHasMultiPriceConfig
    {
        List<ItemPriceConfig> MultiPriceConfigs { get; }
    }
}

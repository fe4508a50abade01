/*
 * Maps one bank pack's JSON fields onto properties with private setters. Newtonsoft still writes
 * those setters because the properties carry JsonProperty. DataTables.Link calls PostDeserialize
 * on every pack in BankConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// One bank pack, read from JSON. Values stays empty until PostDeserialize turns the configured
    /// amounts into currency objects.
    /// </summary>
    [JsonObject]
    public class BankItemConfig : IHasPriceConfig
    {
        [JsonProperty("id")]
        public int Id { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("iap_product_id")]
        public string IapProductId { get; private set; }

        /// <summary>
        /// Stays "None" when the JSON has no badge field.
        /// </summary>
        [JsonProperty("badge")]
        public string Badge { get; private set; } = "None";

        [JsonProperty("percent")]
        public int Percent { get; private set; }

        [JsonProperty("price")]
        public ItemPriceConfig PriceConfig { get; private set; }

        /// <summary>
        /// The JSON object's keys are read as CurrencyType values and its values as integer
        /// amounts.
        /// </summary>
        [JsonProperty("values")]
        public Dictionary<CurrencyType, int> Amounts { get; private set; } = new Dictionary<CurrencyType, int>();

        /// <summary>
        /// JsonIgnore keeps this list out of reading and writing.
        /// </summary>
        [JsonIgnore]
        public List<ICurrency> Values { get; private set; } = new List<ICurrency>();

        public void PostDeserialize(Func<CurrencyType, int, ICurrency> create)
        {
            // Replaces Values rather than appending, so calling twice does not duplicate
            // currencies. Example: Amounts with two entries gives two currency objects, one create
            // call each, in dictionary order.
            Values = Amounts.Select(pair => create(pair.Key, pair.Value)).ToList();
            // PriceConfig is null when the JSON has no price field, and is then skipped.
            PriceConfig?.PostDeserialize(create);
        }
    }
}

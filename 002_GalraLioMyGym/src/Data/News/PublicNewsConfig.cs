using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Data.News
{
    /// <summary>
    /// A news entry every player gets, read from JSON. CurrenciesReward stays empty until
    /// PostDeserialize turns the configured amounts into currency objects.
    /// </summary>
    [JsonObject]
    public class PublicNewsConfig
    {
        [JsonProperty("id")]
        public string Id { get; private set; }

        [JsonProperty("message")]
        public List<NewsLocalization> Message { get; private set; }

        [JsonProperty("show_on_startup")]
        public bool ShowOnStartup { get; private set; }

        [JsonProperty("reward")]
        public Dictionary<CurrencyType, int> Reward { get; private set; } = new Dictionary<CurrencyType, int>();

        [JsonIgnore]
        public List<ICurrency> CurrenciesReward { get; private set; } = new List<ICurrency>();

        public void PostDeserialize(Func<CurrencyType, int, ICurrency> create)
        {
            CurrenciesReward = Reward.Select(pair => create(pair.Key, pair.Value)).ToList();
        }
    }
}

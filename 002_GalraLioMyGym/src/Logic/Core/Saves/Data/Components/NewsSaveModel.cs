/*
 * Defines the InGameNews save component as a list of news entries. Each entry has an id, localized
 * messages, a date, state flags and currency rewards.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("InGameNews")]
    public class NewsSaveModel:IComponentSave
    {
        public List<NewsEntrySaveModel> News { get; set; }
    }

    public class NewsEntrySaveModel
    {
        public string Id { get; set; }
        /// <summary>
        /// When Message is null, it is left out of the JSON.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<NewsLocalization> Message { get; set; }
        public DateTime Date { get; set; }
        public bool IsAcquired { get; set; }
        public bool FullSerialization { get; set; }
        public bool ShowOnstartup { get; set; }
        /// <summary>
        /// The interface-typed list is written and read through CurrenciesListJsonConverter, and is
        /// left out when null.
        /// </summary>
        [JsonConverter(typeof(CurrenciesListJsonConverter))]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ICurrency> CurrenciesReward { get; set; }
    }
}

/*
 * Save component stored under the SpecialOffers key, holding one record per offer as produced by
 * the provider's Serialize.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    [SaveComponent("SpecialOffers")]
    public class SpecialOffersSaveModel : IComponentSave
    {
        [JsonProperty("offers")]
        public List<SpecialOfferSaveData> Offers { get; set; }
    }
}

/*
 * Defines the InAppPurchases save component: the purchase history and the pending purchases,
 * stored under camel-case keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Shop.Facade;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("InAppPurchases")]
    public class PurchasesSaveModel : IComponentSave
    {
        [JsonProperty("purchaseHistory")]
        public List<PurchaseHistoryItem> PurchaseHistory { get; set; }

        [JsonProperty("pendingPurchases")]
        public List<string> PendingPurchases { get; set; }
    }
}

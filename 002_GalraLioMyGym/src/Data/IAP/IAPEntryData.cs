/*
 * One CSV row describing a store product: its market id, Unity IAP product type, active flag and
 * default cost.
 */
using GalraLio.MyGym.DataProcessing.CSV;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Data.IAP
{
    public class IAPEntryData
    {
        [CSVName("market_id")]
        public string marketId;

        [CSVName("product_type")]
        public ProductType productType;

        public bool active;

        [CSVName("default_cost")]
        public decimal defaultCost;
    }
}

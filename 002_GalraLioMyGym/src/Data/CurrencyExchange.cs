/*
 * Converts resource prices and coin amounts into bucks, using the loaded data tables.
 */
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
    public static class CurrencyExchange
    {
        public static int PriceInFitbucks(this StorableType resourceType)
        {
            try
            {
                // Any exception during the lookup is caught and logged, and the method then
                // returns 0.
                return DataTables.instance.resourceShop[resourceType.Id].bucks;
            }
            catch
            {
                Debug.LogError("Cost : no price for resource");
            }

            return 0;
        }

        public static int CoinsToFitBucks(int coins)
        {
            // Rounds up, so 10 coins at a rate of 0.25 gives 2.5, which becomes 3.
            return Mathf.CeilToInt(coins * DataTables.instance.balanceData.Costs.coinsToBucksRate);
        }
    }
}

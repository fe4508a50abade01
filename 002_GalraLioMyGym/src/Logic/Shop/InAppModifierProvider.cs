/*
 * Decides whether a bank pack's rewards get the one-time-offer boost. The boost applies when the
 * purchase history holds no bank product and the pack is neither free nor soft-priced. In that
 * case each Coins and FitBucks amount is scaled by the configured coefficient; in every other case
 * the rewards are returned unchanged.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine.Assertions;

namespace GalraLio.MyGym.Logic.Shop 
{
    public sealed class InAppModifierProvider : IInAppModifierProvider
    {
        [Inject]
        public InAppPurchasesProcessor PurchasesProcessor { private get; set; }

        public System.Collections.Generic.List<ICurrency> GetModifierCurrency(BankShopItem item,
            System.Collections.Generic.List<ICurrency> currentRewards)
        {
            // A null reward list or a missing purchase history yields null rather than the
            // unmodified list.
            if (currentRewards == null) return null;
            if (PurchasesProcessor?.persistentData?.PurchaseHistory == null)
            {
                return null;
            }

            // True when any history entry's inAppId matches the IapProductId of any bank config
            // row.
            bool anyPurchases =
                PurchasesProcessor.persistentData.PurchaseHistory.Exists((PurchaseHistoryItem historyItem) =>
                    DataTables.instance.BankConfig.Any((configItem) =>
                        configItem.IapProductId == historyItem.inAppId));
            if (anyPurchases || item.IsFree || item.HasSoftPrice)
            {
                return currentRewards;
            }

            float newCoefficient = DataTables.instance.BankShopConfig.OneTimeOfferCoefficient;

            // A new list is built, so the caller's reward list is left unchanged.
            var resultCurrency = new System.Collections.Generic.List<ICurrency>();
            foreach (var currency in currentRewards)
            {
                resultCurrency.Add(GetModifierCurrency(currency, newCoefficient));
            }

            return resultCurrency;
         }
         
        /// <summary>
        /// Scales Coins and FitBucks, truncating toward zero: 150 coins at 1.5 give 225, and 5 at
        /// 1.5 give 7. Any other currency type comes back as the same instance.
        /// </summary>
        private ICurrency GetModifierCurrency(ICurrency currency, float coefficient)
        {
            switch (currency)
            {
                case Coins coins:
                    return new Coins((int)(currency.Amount * coefficient));
                case FitBucks fitBucks:
                    return new FitBucks((int)(currency.Amount * coefficient));
                default:
                    return currency;
            }
        }
    }
}

/*
 * Buys one unit of a sport resource from its shop view model. A full storage outside tutorials
 * shows a warning instead. A successful TryBuy refreshes the view model. A failed one falls back
 * to buying the missing coins with bucks.
 */
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuySportResourceCommand : PurchaseCommand
    {
        [Inject] public SportResourcesShopItemViewModel ViewModel { get; set; }
        
        public override void Execute()
        {
            var profileInteractionProvider = Object.FindObjectOfType<Presentation.Base.BasePresenter>().playerProfileInteractionProvider;
            var item = ViewModel.Data;
            // Storage fullness comes from the first BasePresenter in the scene; while a tutorial
            // runs, the full-storage check is skipped.
            if (profileInteractionProvider.storage.IsFull && !LogicTutorial.IsAnyTutorialRunning)
            {
                profileInteractionProvider.WarnStorageIsFull(true);
            }
            else if (TryBuy(item))
            {
                // Refreshes the lock and the stored count from the item after the purchase.
                ViewModel.Lock = item.GetLock();
                ViewModel.InStorage = item.Count;
                ViewModel.ForceShowSkip = false;
                ViewModel.SkipAvailable = true;
            }
            else
            {
                BuyWithBucksInsteadOfCurrencies(ViewModel, item);
            }
        }
    }
}

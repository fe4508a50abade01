/*
 * Re-dispatches the purchase of an in-app product that the store left pending, if that product
 * matches a bank shop item. Execute first polls IapStore.FetchCompleted. It then handles only the
 * first entry of PendingProducts and stays retained across the awaits.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using strange.extensions.command.impl;
using UnityEngine.Purchasing;
using GalraLio;


namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
  public class CheckPendingProductCommand : Command
  {
    [Inject]
    public IIapStore IapStore { get; set; }

    [Inject]
    public ShoppingProvider Shop { get; set; }

    [Inject]
    public TryToBuyInAppItem TryToBuyInAppItem { get; set; }

    [Inject]
    public TryToBuyInGameOffer TryToBuyInGameOffer { get; set; }

    [Inject]
    public IOffersProvider OffersProvider { get; set; }

    public override async void Execute()
    {
      // Because of the pre-decrement, the loop waits at most 29 times. It stops when failsafe
      // drops from 1 to 0, even if fetching never completes.
      int failsafe = 30;
      Retain();
      while (!IapStore.FetchCompleted && --failsafe > 0)
        await AsyncTools.GetAwaiter(1);
    
      // A null list gives a null count, which compares false, so the command releases.
      if (IapStore.PendingProducts?.Count > 0)
      {
        var product = IapStore.PendingProducts[0];
        var id = product.definition.id;
        Debug.LogWarning($"Pending  {id}");
        var storeItem = Shop.InAppShop.GetItems<BankShopItem>().FirstOrDefault(item => item.InAppId.Equals(id));
        Debug.LogWarning($"Product  {storeItem?.InAppId}");
        if (storeItem != null)
        {
          // The product is removed only when it matches. An unmatched product stays in the list,
          // and the command releases below.
          IapStore.PendingProducts.RemoveAt(0);        
          Debug.LogWarning("Try buy");
          
          TryToBuyInAppItem.Dispatch(storeItem, () => { });
          
          return;
        }
        Release();
        return;
      }
      Release();
    }
  }
}

/*
 * Buys a special offer, either as an in-app purchase by passing its shop item to the in-app buy
 * signal, or with in-game money. For in-game money, a price the player cannot pay opens the
 * missing-resources window, which reports back through AfterComplete. A price the player can pay
 * runs AfterComplete directly. On success AfterComplete spends the price, reports the transaction,
 * marks the offer purchased and invokes the caller's callback.
 */
using System;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuySpecialOfferCommand : strange.extensions.command.impl.Command
    {
        [Inject] public SpecialOffer Offer { get; set; }
        [Inject] public Action Callback { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public TryToBuyInAppItem TryToBuyInAppItem { get; set; }
        [Inject] public InAppTransactionSuccessful InAppTransactionSuccessful { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }
        
        private OfferShopItem _offerShopItem;

        public override void Execute()
        {
            Retain();
            _offerShopItem = Offer.ShopItem;
            // Fills the injected properties of the existing shop item instance before it is
            // dispatched or used.
            injectionBinder.injector.Inject(_offerShopItem, false);
            if (Offer.IsIAP)
            {
                // Marks the offer as waiting on the in-app purchase result.
                Offer.PendingIAP = true;
                TryToBuyInAppItem.Dispatch(_offerShopItem, Callback);
            }
            else
            {
                if (!PlayerProfile.CanSpend(Offer.ItemPrice))
                {
                    // The window calls AfterComplete with its outcome, so the command stays
                    // retained until the player acts.
                    WindowWithOptionsRequest.Dispatch(
                        new WindowTypes.BuyMissingResources(), 
                        new BuyMissingResourcesWindowOptions
                        {
                            ItemPrice = Offer.ItemPrice,
                            Callback = AfterComplete,
                            ShowHavingItems = true,
                            UseFormatter = true
                        });
                }
                else
                {
                    AfterComplete(true);
                }
            }
        }

        private void AfterComplete(bool success)
        {
            if (success)
            {
                // Spending happens here, after either the affordability check or the
                // missing-resources window has succeeded.
                PlayerProfile.SpendMoney(Offer.ItemPrice, new SpendingInfo("Offer", Offer.ShopItem.Name));
                InAppTransactionSuccessful.Dispatch(_offerShopItem);
                Offer.Purchase();
                Callback?.Invoke();
            }

            // Runs whether or not the purchase succeeded, ending the command retained in Execute.
            Release();
        }
    }
}

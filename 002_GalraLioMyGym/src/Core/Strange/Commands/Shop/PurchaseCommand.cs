/*
 * Base class for shop purchase commands, holding the shared purchase steps. These are a
 * bucks-conversion fallback for shop protocols, a coins-only variant for sport resources, and
 * TryBuy, which spends the price and stores one sport resource unit. After a successful TryBuy it
 * requests a save, sends the achievement event and dispatches ItemBought.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Analytics;
using System.Collections.Generic;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.Utils;
using BuySportResourceDelegate = GalraLio.MyGym.Logic.Achievements.BuySportResource.Delegate;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public abstract class PurchaseCommand : strange.extensions.command.impl.Command
    {
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public ICoroutineProvider Coroutiner { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public IShopPurchaseProtocol<EstateShopItem> EstateShop { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }
        [Inject] public IWallet Wallet { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public ItemBought ItemBought { get; set; }

        protected void BuyWithBucksInsteadOfCurrencies<T>(IShopPurchaseProtocol<T> protocol) 
            where T : ShopItem
        {
            var price = protocol.ItemToBuy.Price;
            // The shortage lists what the player lacks for this price, split into resources and
            // currencies.
            var priceShortage = PlayerProfile.GetPriceShortage(price);
            
            // Missing resources cannot be covered by converting bucks, so the purchase is
            // cancelled; it is also cancelled when FitBucks returns a non-null value.
            if (priceShortage?.Resources.Count > 0 || priceShortage?.FitBucks() != null)
            {
                protocol.CancelPurchase();
                return;
            }

            // Analytics uses the item category, except that estate items report their locNameId.
            var analyticsCategory = protocol.ItemToBuy.Category;
            if (protocol.ItemToBuy is EstateShopItem estateItem)
            {
                analyticsCategory = estateItem.Estate.locNameId;
            }
            // Converts bucks into only the missing currencies. A successful conversion confirms
            // the pending purchase through the protocol, and a cancelled one cancels it.
            PlayerProfile.BuyCurrenciesForBucks(priceShortage.Currencies,
                new SpendingInfo(protocol.ItemToBuy.Category + " with Conversion", analyticsCategory),
                onBought: () => 
                    {
                        protocol.ConfirmPurchase();
                    },
                onCancel: protocol.CancelPurchase);
        }

        protected void BuyWithBucksInsteadOfCurrencies(SportResourcesShopItemViewModel viewItem, SportResourceShopItem item)
        {
            var price = item.Price;
            // Only coins-only prices are handled; any other price leaves this method doing
            // nothing.
            if (price.IsCoinsOnly())
            {
                var requiredCoinAmount = price.Currencies.OfType<Coins>().First().Amount;
                // Buys just the shortfall; for example, a 500-coin price with 320 coins in the
                // wallet buys 180 coins.
                var missingAmount = requiredCoinAmount - Wallet.GetAmountOf(CurrencyType.Coins);
                var currencies = new List<ICurrency> {missingAmount.Of<Coins>()};
                PlayerProfile.BuyCurrenciesForBucks(currencies,
                    new SpendingInfo(item.Category, "BuyWithBucks"),
                    onBought: () =>
                    {
                        // After the coins arrive the purchase is retried; on success the skip
                        // flags are reset and the shop window opens focused on this resource.
                        if (TryBuy(item))
                        {
                            viewItem.ForceShowSkip = false;
                            viewItem.SkipAvailable = true;
                            WindowWithOptionsRequest.Dispatch(new View.UI.WindowTypes.XShop(), new ShopWindowOptions
                            {
                                ShowResource = item.StorableType
                            });
                        }
                    });
            }
        }

        public bool TryBuy(SportResourceShopItem item)
        {
            var spendingInfo = new SpendingInfo("SportResource", item.StorableType.Id);
            var tutorial = LogicTutorial.IsAnyTutorialRunning;

            // Outside tutorials a full storage only produces a warning and the purchase still goes
            // ahead.
            if (!tutorial)
            {
                var canAccept = Storage.CanAcceptResourcesCompletely(new Dictionary<StorableType, int> {{item.StorableType, 1}});
                if (!canAccept)
                {
                    Debug.LogWarning($"Can't add resource {item.Id} to storage - storage is full.");
                }
            }

            // Spending the price comes first; if it fails, false is returned and nothing is
            // stored.
            if (PlayerProfile.SpendMoney(item.Price, spendingInfo))
            {
                // The tutorial flag is passed on to AddResource; a true result leads to an
                // immediate save and the bought notifications.
                if (Storage.AddResource(item.StorableType, 1, tutorial, new SpendingInfo("Shop", item.StorableType.ToString())))
                {
                    SaveRequested.Dispatch(SaveType.OnThisFrame);
                    StaticEvent<BuySportResourceDelegate, SportResourceShopItem>.Send(item);
                    ItemBought.Dispatch(item);
                    return true;
                }
                Debug.LogError($"Can't add bought resource {item.Id} to storage");
            }
            return false;
        }
    }
}

/*
 * Handles a request to buy an in-app item, taking one of three paths. A free item opens the in-app
 * window and reports its first currency as a gain. An item with a soft price is paid from the
 * player's money and opens the window only if the payment succeeds. Any other item needs an OK
 * network status and a successful store preview before the purchase is confirmed. Otherwise a
 * notice is shown whose buttons both run the caller's callback.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuyInAppItemCommand : PurchaseCommand
    {
        [Inject] public InAppItem Item { get; set; }
        [Inject] public Action Callback { get; set; }
        [Inject] public IShopPurchaseProtocol<InAppItem> Protocol { get; set; }
        [Inject] public WindowHideRequest WindowHideRequest { get; set; }
        [Inject] public WindowRequestSignal WindowRequestSignal { get; set; }
        [Inject] public INetworkStatusChecker NetworkStatusChecker { get; set; }
        [Inject] public ReportNetworkStatus ReportNetworkStatus { get; set; }
        [Inject] public UserGainedSomething UserGainedSomething { get; set; }

        public override void Execute()
        {
            if (Item.IsFree)
            {
                WindowWithOptionsRequest.Dispatch(new WindowTypes.InApp(), new InAppWindowOptions
                {
                    Item = Item,
                    OnCloseAction = Callback
                });

                // Only the first currency of the free item is reported to analytics.
                var currency = Item.Currencies.First();
                var info = new SpendingInfo("Tutorial bank reward", Item.InAppId);
                
                UserGainedSomething.Dispatch(currency.Type.ToString(), currency.Amount, info, false);
                return;
            }

            if (Item.HasSoftPrice)
            {
                if (PlayerProfile.SpendMoney(Item.Price, new SpendingInfo("InAppSoftPrice", Item.InAppId)))
                {
                    WindowWithOptionsRequest.Dispatch(new WindowTypes.InApp(), new InAppWindowOptions
                    {
                        Item = Item,
                        OnCloseAction = Callback
                    });
                }
                // When the soft-price payment fails, no window opens and Callback is not invoked.
                return;
            }

            var guiRoot = GameObject.FindObjectOfType<GUIRoot>();
            var networkStatus = NetworkStatusChecker.CurrentStatus;
            // A network status other than OK is reported, and the callback is invoked so the
            // caller can continue.
            if (networkStatus != GenericNetworkStatus.OK)
            {
                ReportNetworkStatus.Dispatch(networkStatus);
                Callback?.Invoke();
                return;
            }
            
            // The window opens before ConfirmPurchase, with OnCloseAction set but no Item given to
            // it.
            if (Protocol.InitPreview(Item))
            {
                WindowWithOptionsRequest.Dispatch(new WindowTypes.InApp(), new InAppWindowOptions
                {
                    OnCloseAction = Callback
                });
                Protocol.ConfirmPurchase();
            }
            else
            {
                // Shown when the preview could not be set up; confirming and cancelling both run
                // the same Callback.
                guiRoot.confirmWnd.OnCustom(customIcon: null,
                    header: Loc.Get("inAppPurchaseNotAvailableHeader"),
                    text: Loc.Get("inAppPurchaseNotAvailableMessage"));

                guiRoot.confirmWnd.OnCancel = Callback;
                guiRoot.confirmWnd.OnConfirm = Callback;
            }
        }
    }
}

/*
 * Handles a failed store purchase by first looking up the in-app shop item by product id. Unless
 * the user cancelled, it sends an analytics event and queues a localized modal that explains the
 * reason. Reasons are folded into suffixes of localization keys. Error reasons get a Support
 * button that opens the user-report window with the reason attached. InAppTransactionFailed is
 * dispatched in every case, with null when no shop item matches.
 */
using System.Linq;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.UserReport;
using UnityEngine.Purchasing;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
	public class PurchaseFailedCommand : Command
	{
		[Inject] public Product Product { get; set; }
		[Inject] public PurchaseFailureReason FailureReason { get; set; }
		[Inject] public IAnalytics Analytics { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfileManager { get; set; }
		[Inject] public ShoppingProvider ShoppingProvider { get; set; }
		[Inject] public IModalConfirmWindow ModalConfirmWindow { get; set; }
		[Inject] public InAppTransactionFailed InAppTransactionFailed { get; set; }
		[Inject] public ContactSupportRequest ContactSupportRequest { get; set; }
		[Inject] public WindowWithOptionsRequest WithOptionsRequest { get; set; }

		public override void Execute()
		{
			InAppItem shopItem = FindBankShopItemByIapProductId(Product.definition.id);
			Debug.Log($"LogicShop: Purchase failed. IAP Product ID: {Product.definition.id}, Item: {shopItem?.Id ?? -1} ({(shopItem != null ? shopItem.Name : "?")}), " +
			          $"Failure reason: {FailureReason}.");

			if (shopItem != null)
			{
				// A user cancellation sends no analytics and shows no window; only the final
				// dispatch happens.
				if (FailureReason != PurchaseFailureReason.UserCancelled)
				{
					Analytics.GameEvent("In-App purchase Failed", new GameEventParam("Reason", FailureReason.ToString()),
						new GameEventParam("Level", PlayerProfileManager.level), new GameEventParam("Product definition id", Product.definition.id),
						new GameEventParam("Shop item id", shopItem.Id));
					string param = "";
					bool supportWindowConfig = false;
					// For example, ProductUnavailable becomes "Unavailable", giving the keys
					// InAppPurchaseFailureReasonUnavailableHeader and
					// InAppPurchaseFailureReasonUnavailableMessage. A reason not listed leaves
					// param empty and the support flag false.
					switch (FailureReason)
					{
						case PurchaseFailureReason.PurchasingUnavailable:
						case PurchaseFailureReason.ProductUnavailable:
							param = "Unavailable";
							break;
						case PurchaseFailureReason.PaymentDeclined:
							param = "PaymentDeclined";
							break;
						case PurchaseFailureReason.ExistingPurchasePending:
							param = "ExistingPurchasePending";
							break;
						case PurchaseFailureReason.SignatureInvalid:
						case PurchaseFailureReason.DuplicateTransaction:
						case PurchaseFailureReason.Unknown:
							param = "Error";
							supportWindowConfig = true;
							break;
					}

					if (supportWindowConfig)
					{
						// Support variant: the first button opens the user report and the second
						// closes with no action.
						ModalConfirmWindow.QueueModalConfirmMessage(Loc.Get(
							$"InAppPurchaseFailureReason{param}Header"), Loc.Get(
							"InAppPurchaseMessageFormat",
							shopItem.Name, Loc.Get($"InAppPurchaseFailureReason{param}Message")),
							() => { this.WriteToSupport(FailureReason); }, 
							Loc.Get("idSupport"), 
							() => { }, Loc.Get("idClose"),
							View.UI.ModalConfirmWindow.IconType.Default);
					}
					else
					{
						// Plain variant: one close action, with no callback for the second button.
						ModalConfirmWindow.QueueModalConfirmMessage(Loc.Get(
							$"InAppPurchaseFailureReason{param}Header"), Loc.Get(
							"InAppPurchaseMessageFormat",
							shopItem.Name, Loc.Get($"InAppPurchaseFailureReason{param}Message")),
							() => { }, 
							Loc.Get("idClose"), 
							null, "Cancel",
							View.UI.ModalConfirmWindow.IconType.Default);
					}
				}
			}

			InAppTransactionFailed.Dispatch(shopItem);			
		}

		public InAppItem FindBankShopItemByIapProductId(string iapProductId)
		{
			return ShoppingProvider.InAppShop.GetItems<InAppItem>().FirstOrDefault(shopItem => shopItem.InAppId == iapProductId);
		}
		
		private void WriteToSupport(PurchaseFailureReason reason)
		{
			// The failure reason is appended on its own line to the report's additional
			// information.
			WithOptionsRequest.Dispatch(new UserReportWindowType(), new UserReportWindowOptions()
			{ AdditionalInformation = $"\n{reason}" });
		}
	}
}

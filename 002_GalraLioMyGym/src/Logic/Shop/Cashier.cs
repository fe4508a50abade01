/*
 * Buys a shop item from the player's profile balance. When allowed, it covers a currency shortfall
 * by converting it to FitBucks after the player confirms in a modal dialog. Each successful path
 * charges the profile first, then calls the item's OnItemBought, then dispatches the ItemBought
 * signal with the item, so listeners see the item's post-purchase state.
 */
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Dialogs;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Shop
{
	public class Cashier : ICashier
	{
		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }
		
		[Inject]
		public IModalDialog ModalDialog { get; set; }
		
		[Inject]
		public ItemBought ItemBought { get; set; }


		public async Task<bool> TryToBuy<T>(T item, bool allowBuyForFitbucks) where T : ShopItem
		{

			if (item.AvailableToBuy == false)
			{
				return false;
			}

			var moneyInfo = new SpendingInfo(item.Category, item.Name);

			// Full payment path: the whole price is affordable, so it is charged in its own
			// currencies with no conversion.
			if (PlayerProfile.CanSpend(item.Price))
			{
				PlayerProfile.SpendMoney(item.Price, moneyInfo);
				item.OnItemBought();
				ItemBought.Dispatch(item);
				return true;
			}
			if (allowBuyForFitbucks == false)
			{
				return false;
			}

			// Only a shortfall in currencies can be converted. Any missing resource ends the
			// purchase.
			ItemPrice priceShortage = PlayerProfile.GetPriceShortage(item.Price);
			if (priceShortage.Resources.Any())
			{
				return false;
			}
			
			// A shortfall in FitBucks cannot be covered by converting into FitBucks, so
			// FireNotEnoughFitBucks runs and the purchase fails.
			FitBucks notEnoughFitbucks = priceShortage.FitBucks();
			if (notEnoughFitbucks != null)
			{
				FireNotEnoughFitBucks(item.Price);
				return false;
			}
			
			// Each short currency is converted to FitBucks and the amounts are summed into the
			// single bucks price shown in the dialog.
			int bucksPrice = priceShortage.Currencies.Sum(currency => currency.ToFitBucks().Amount);
			// The bucks charge runs only if the dialog returns true, because && short-circuits. A
			// declined dialog or a failed charge leaves the item unbought.
			if ((await ModalDialog.ProposeToBuyWithBucks(priceShortage.Currencies, bucksPrice))
				&& PlayerProfile.SpendMoney(new ItemPrice(bucksPrice.Of<FitBucks>()),
				new SpendingInfo(item.Category + " (with conversion)", item.Name)))
			{
				// Once the bucks cover the shortfall, the part of the price returned by
				// GetAvailableAmounts is charged in its own currencies.
				PlayerProfile.SpendMoney(PlayerProfile.GetAvailableAmounts(item.Price), moneyInfo);
				item.OnItemBought();
				ItemBought.Dispatch(item);
				return true;
			}
			
			return false;
		}

		private void FireNotEnoughFitBucks(ItemPrice price)
		{
			// Charges the full price with an empty SpendingInfo and ignores the result. No item
			// state changes here.
			PlayerProfile.SpendMoney(price, new SpendingInfo(string.Empty, string.Empty));
		}
	}
}

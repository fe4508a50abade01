/*
 * Opens the buy-with-resources window for a cost and works out how many fitbucks the player would
 * pay to cover what they lack. Missing coins and each missing resource are converted through
 * CurrencyExchange and summed into the window's total, which also switches the extra-price display
 * on.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Helpers
{
    public static class PresentationBuyHelper
    {
        public static BuyWithResourcesView BuyWithResources(GUIRoot gui, IPlayerProfileInteractionProvider playerProfile, Cost cost, System.Action buyCallback)
        {
			// Only costs that include resources are accepted, and any other type logs an error and
			// returns null, so callers must handle null.
			if (cost.type != Cost.CostType.ResourcesAndCoins && cost.type != Cost.CostType.ResourcesOnly)
			{
				Debug.LogError("BuyWithResources wrong cost type");
				return null;
			}

            var storage = playerProfile.storage;
            bool isBucksCostEnabled = cost.value > 0;

			var wnd = gui.buyWithResources;
			wnd.costView.Mediator.SetView(cost, playerProfile);
			wnd.Show();

            wnd.genericView.SetButtonCallback("btnBuy", buyCallback);

            int coinsNeeded = 0;
            // For ResourcesOnly costs coinsNeeded stays 0. For example, a value of 100 with 60
            // coins gives a shortfall of 40.
            if (cost.type == Cost.CostType.ResourcesAndCoins && cost.value > playerProfile.coins)
            {
                coinsNeeded = cost.value - playerProfile.coins;
            }

            int extraPrice = 0;
            if (isBucksCostEnabled && coinsNeeded > 0)
            {
                int extraBucksCost = CurrencyExchange.CoinsToFitBucks(coinsNeeded);
                extraPrice += extraBucksCost;
            }
            // Each resource whose stored count is below the needed amount adds its unit fitbucks
            // price times the shortfall. For example, needing 5 with 2 stored adds 3 times the
            // unit price, and covered resources add nothing.
            extraPrice += cost.resources
                    .Select(res => new { res = res, resNeeded = res.Value })
                    .Select(a => new { a, resInStorage = storage.GetResourcesCount(a.res.Key) })
                    .Select(a => new { a, priceOn = a.a.resNeeded > a.resInStorage })
                    .Where(a => a.priceOn)
                    .Sum(a => CurrencyExchange.PriceInFitbucks(a.a.a.res.Key) * (a.a.a.resNeeded - a.a.resInStorage));
		    wnd.priceTotal = extraPrice;
		    wnd.extraPriceOn = extraPrice > 0;
            return wnd;
        }
    }
}

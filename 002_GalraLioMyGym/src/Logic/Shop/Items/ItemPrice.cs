/*
 * Price of a shop item as currency amounts, resource amounts and a required player level.
 * Extension helpers classify a price, pick out its coins or FitBucks, and convert the whole price
 * to FitBucks.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.Utils;
using Resource = GalraLio.MyGym.Data.PlayerProfile.Resource;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public class ItemPrice
	{
		public List<ICurrency> Currencies { get; set; } = new List<ICurrency>();
		public List<Resource> Resources { get; set; } = new List<Resource>();

		public ItemPrice()
		{
		}

		public ItemPrice(ICurrency amount, int level = 0)
		{
			Currencies = new List<ICurrency>{amount};
			Level = level;
		}
		
		public static ItemPrice Default => new ItemPrice(1.Of<Coins>());

		/// <summary>
		/// Currencies shares the config's list instance. A null resource map becomes an empty list.
		/// </summary>
		public ItemPrice(ItemPriceConfig config)
		{
			Level = config.Level;
			Currencies = config.Currencies;
			Resources = config.Resources?.Select((pair => new Resource(pair.Key, pair.Value))).ToList() ??
			            new List<Resource>();
		}

		public int Level { get; set; }

		/// <summary>
		/// Joins currencies, resources and the level with ", ", and Union drops exact duplicate
		/// strings. The level entry is always present, so there is always a trailing separator to
		/// strip: one currency and level 3 give "&lt;currency&gt;, 3 lvl".
		/// </summary>
		public override string ToString()
		{
			return Currencies
				.Select(currency => currency.ToString())
				.Union(Resources.Select(res => res.ToString()))
				.Union(new[] { $"{Level} lvl" })
				.Aggregate("", (res, next) => res + next + ", ", res => res.Remove(res.Length - 2, 2));
		}
		
		/// <summary>
		/// Empty lists count as free, because All is true on an empty sequence.
		/// </summary>
		public bool IsFree => Currencies.All(currency => currency.Amount == 0)
		                      && Resources.All(resource => resource.Amount == 0);
	}

	public static class ItemPriceExtensions
	{
		/// <summary>
		/// True only for exactly one currency, which must be Coins, and no resources. An empty
		/// price is not coins only.
		/// </summary>
		public static bool IsCoinsOnly(this ItemPrice price)
		{
			if (price.Resources.Any())
			{
				return false;
			}
			if (price.Currencies.Count > 1)
			{
				return false;
			}
			if (price.Currencies.OfType<Coins>().FirstOrDefault() == null)
			{
				return false;
			}

			return true;
		}
		
		public static bool IsBucksOnly(this ItemPrice price)
		{
			if (price.Resources.Any())
			{
				return false;
			}
			if (price.Currencies.Count > 1)
			{
				return false;
			}
			if (price.Currencies.OfType<FitBucks>().FirstOrDefault() == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// True when there are no currencies and at least one resource.
		/// </summary>
		public static bool IsResourcesOnly(this ItemPrice price)
		{
			if (price.Currencies.Any())
			{
				return false;
			}
			return price.Resources.Any();
		}

		/// <summary>
		/// Null when the price has no Coins.
		/// </summary>
		public static Coins Coins(this ItemPrice price)
		{
			return price.Currencies.OfType<Coins>().FirstOrDefault();
		}

		public static FitBucks FitBucks(this ItemPrice price)
		{
			return price.Currencies.OfType<FitBucks>().FirstOrDefault();
		}

		/// <summary>
		/// Sums each currency's FitBucks value, plus each resource's FitBucks rate times its
		/// amount. For example, 2 units of a resource at rate 5 add 10.
		/// </summary>
		public static FitBucks ToFitBucks(this ItemPrice price)
		{
			return new FitBucks(
				price.Currencies.Sum(currency => currency.ToFitBucks().Amount) +
				price.Resources.Sum(resource => CurrencyExchange.PriceInFitbucks(resource.Type) * resource.Amount));
		}
	}
}

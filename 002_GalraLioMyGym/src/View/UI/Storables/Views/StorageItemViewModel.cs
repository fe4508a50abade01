/*
 * Exposes a bindable SellPrice for one stored resource, derived from the resource's coin price.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.Utils;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Storables.Views
{
	[Binding]
	public class StorageItemViewModel : SingleResourceViewModel
	{
		[Binding]
		public int SellPrice
		{
			get
			{
				var coins = CurrencyExchange.PriceInFitbucks(Resource.Type).Of<Coins>();
				// Divides the coin amount by BucksExchangeRate, keeps 7.5% and truncates. For
				// example, 400 coins at rate 2 gives 200 * 0.075 = 15.
				return (int) (coins.Amount / coins.BucksExchangeRate * 0.075f);
			}
		}

		public StorageItemViewModel(Resource resource) : base(resource)
		{
		}
	}
}

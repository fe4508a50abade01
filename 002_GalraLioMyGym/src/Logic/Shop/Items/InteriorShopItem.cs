/*
 * Base for wall and floor items. It caches a lazily loaded sprite, locks by price level, and
 * builds the view model the shop UI shows.
 */
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityEngine;
using Lock = GalraLio.MyGym.View.UI.Windows.Locks.Lock;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public abstract class InteriorShopItem : ShopItem
	{
		private Sprite sprite;

		public abstract bool AlreadyBought { get; }

		/// <summary>
		/// An owned item cannot be bought again.
		/// </summary>
		public override bool AvailableToBuy => !AlreadyBought;

		public bool IsNew => ShoppingProvider.GetNew().Any(type => type.category == Type && type.id == Id);

		public virtual bool ShowWallPreview => false;

		protected abstract Task<Sprite> LoadSprite();
		
		/// <summary>
		/// The sprite is cached only after the first load finishes. Calls made before then each
		/// start their own LoadSprite.
		/// </summary>
		public async Task<Sprite> GetSprite()
		{
			if (sprite != null)
			{
				return sprite;
			}
			sprite = await LoadSprite();
			return sprite;
		}

		public override Lock GetLock()
		{
			if (Price.Level <= PlayerProfile.level)
			{
				return new NoLock();
			}
			return new LevelLock(Price.Level);
		}

		/// <summary>
		/// Lock and ownership are captured at call time, so a view model built before a purchase
		/// keeps the old state.
		/// </summary>
		public InteriorShopItemViewModel PrepareViewModel()
		{
			var viewModel = new InteriorShopItemViewModel
			{
				Data = this,
				Price = Price,
				Lock = GetLock(),
				IsOwned = AlreadyBought,
				ShowWallPreview = ShowWallPreview,
			};

			return viewModel;
		}

		/// <summary>
		/// Builds an item from config. Restore instead uses the default price of one coin for items
		/// known only by id.
		/// </summary>
		public static T Prepare<T>(InteriorShopConfig row) where T : InteriorShopItem, new()
		{
			T item = new T
			{
				Id = row.Id,
				Price = new ItemPrice(row.PriceConfig)
			};

			return item;
		}
		
		public static T Restore<T>(int id) where T : InteriorShopItem, new()
		{
			T item = new T
			{
				Id = id,
				Price = ItemPrice.Default
			};

			return item;
		}
	}
}

/*
 * Wall item that works like the floor item, but it loads a wall sprite, records walls with the
 * shopping provider when bought, and turns on the wall preview in its view model.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public class WallShopItem : InteriorShopItem
	{
		[Inject]
		public IResourcesProvider ResourcesProvider { get; set; }

		public override ShopItemType Type => ShopItemType.Walls;

		public override string Name => $"Wall#{Id}";

		public override string Category => "Walls";

		public override bool ShowWallPreview => true;

		public override bool AlreadyBought => ShoppingProvider.IsOwned(this);

		protected override Task<Sprite> LoadSprite()
		{
			return ResourcesProvider.GetWallSpriteAsync(Id);
		}

		public override void OnItemBought()
		{
			ShoppingProvider.AddWall(this);
		}
	}
}

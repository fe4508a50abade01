/*
 * Floor item that loads its sprite by id and records itself with the shopping provider when
 * bought. AlreadyBought asks that same provider, so a recorded floor is no longer available to
 * buy.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public class FloorShopItem : InteriorShopItem
	{
		[Inject]
		public IResourcesProvider ResourcesProvider { get; set; }

		public override ShopItemType Type => ShopItemType.Floor;

		public override string Name => $"Floor#{Id}";

		public override string Category => "Floors";

		public override bool AlreadyBought => ShoppingProvider.IsOwned(this);

		protected override Task<Sprite> LoadSprite()
		{
			return ResourcesProvider.GetFloorSpriteAsync(Id);
		}

		public override void OnItemBought()
		{
			ShoppingProvider.AddFloor(this);
		}
	}
}

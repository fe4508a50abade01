/*
 * Decor item built from the equip/decor shop config. It stays level-locked until the player's
 * level reaches the price level, and it exposes its estate style.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using Lock = GalraLio.MyGym.View.UI.Windows.Locks.Lock;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public class DecorShopItem : EstateShopItem
	{
		public override ShopItemType Type => ShopItemType.Decor;

		public override string Category => "Decor";

		public int Style => Estate.style;

		public override Lock GetLock()
		{
			if (Price.Level <= PlayerProfile.level)
			{
				return new NoLock();
			}
			return new LevelLock(Price.Level);
		}

		/// <summary>
		/// new hides the base Prepare, so callers get the decor type from the shared equip/decor
		/// factory.
		/// </summary>
		public new static DecorShopItem Prepare(EquipDecorShopConfig row)
		{
			return EstateShopItem.PrepareEquipDecor<DecorShopItem>(row);
		}
	}
}

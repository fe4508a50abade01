/*
 * Equipment item that also records the trainer level required by its estate type. Its lock checks
 * the player level first and then the gym area the equipment manager reports as needed.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using Lock = GalraLio.MyGym.View.UI.Windows.Locks.Lock;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public class EquipShopItem : EstateShopItem
	{
		[Inject]
		public IEquipmentManager EquipmentManager { get; set; }
		
		public override ShopItemType Type => ShopItemType.Equipment;

		public override string Category => "Equipment";

		public int TrainerLevel { get; protected set; }

		public new static EquipShopItem Prepare(EquipDecorShopConfig row)
		{
			EquipShopItem item = EstateShopItem.PrepareEquipDecor<EquipShopItem>(row);
			item.TrainerLevel = DataTables.instance.estateTypes[item.Id].trainerLevelRequirement;
			return item;
		}

		/// <summary>
		/// The level lock wins over the size lock: a level 5 item for a level 3 player shows
		/// LevelLock(5) even when space is also short.
		/// </summary>
		public override Lock GetLock()
		{
			if (Price.Level > PlayerProfile.level)
			{
				return new LevelLock(Price.Level);
			}
			int neededSize = NeededSize();
			if (neededSize > 0)
			{
				return new GymSizeLock(neededSize);
			}
			return new NoLock();
		}

		private int NeededSize()
		{
			// Returns 0, meaning no size lock, when the id has no estate type or the manager
			// allows the purchase.
			if (DataTables.instance.estateTypes.TryGetValue(Id, out var type) && !EquipmentManager.IsCanBuyThis(Id))
			{
				return EquipmentManager.SquareNeedForThis(Id);
			}
			return 0;
		}
	}
}

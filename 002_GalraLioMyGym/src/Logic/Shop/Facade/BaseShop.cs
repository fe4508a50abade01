/*
 * Builds the item list shared by the concrete shops from injected data tables and providers. Items
 * are added in this order: equipment, decor, floors, walls, sport equipment, sport resources, then
 * special offers. Floors and walls are first restored from the purchased ids in the save model,
 * and then only the catalogue entries not already restored are added. All four injected properties
 * must be set before FillItems runs, because it reads every one of them.
 */
using System.Linq;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public abstract class BaseShop : Shop
    {
        [Inject]
        public IOffersProvider SpecialOffersProvider { private get; set; }

        [Inject]
        public IResourcesProvider ResourcesProvider { private get; set; }

        [Inject]
        public IIapStore IapStore { protected get; set; }

        [Inject]
        public DataTables DataTables { protected get; set; }


        public override float SellCoefficient
        {
            get
            {
                return DataTables.balanceData.Equipment.sellMultiplier;
            }
        }


        protected override void FillItems(ShopSaveModel saveModel)
        {
            Items.AddRange(DataTables.shopEquip.Select(EquipShopItem.Prepare));
            Items.AddRange(DataTables.shopDecor.Select(DecorShopItem.Prepare));
            // A null save model leaves the purchased list null here, and Prepare then treats it as
            // empty, so only catalogue floors are added.
            Prepare<FloorShopItem>(saveModel?.PurchasedFloors, DataTables.FloorShop, (id) => ResourcesProvider.FloorExists(id));
            Prepare<WallShopItem>(saveModel?.PurchasedWalls, DataTables.WallShop, (id) => ResourcesProvider.WallExists(id));
            Items.AddRange(DataTables.sportEquipment.Select(SportEquipShopItem.Prepare));
            Items.AddRange(DataTables.sportResources.Select(SportResourceShopItem.Prepare));
            Items.AddRange(SpecialOffersProvider.ShopItems);
        }

        /// <summary>
        /// Purchased ids that fail the existence check are dropped. Restored items come first, then
        /// catalogue items whose Id matches none of them. For example, purchased [0, 3] with
        /// catalogue ids 0 to 4 yields restored 0 and 3, followed by catalogue 1, 2 and 4.
        /// </summary>
        private void Prepare<T>(System.Collections.Generic.List<int> purchased, InteriorShopConfig[] shop, System.Func<int, bool> existenceCheck) where T : InteriorShopItem, new()
        {
            var result = new System.Collections.Generic.List<InteriorShopItem>();
            purchased = purchased ?? new System.Collections.Generic.List<int>();
            foreach (var purchasedId in purchased)
            {
                if (existenceCheck(purchasedId))
                {
                    result.Add(InteriorShopItem.Restore<T>(purchasedId));
                }
            }

            Items.AddRange(result);

            foreach (var interiorShopItem in shop.Select(InteriorShopItem.Prepare<T>))
            {
                // This compares only against restored items, so duplicate ids within the catalogue
                // itself are all added.
                if (result.All(item => item.Id != interiorShopItem.Id))
                {
                    Items.Add(interiorShopItem);
                }
            }
        }
    }
}

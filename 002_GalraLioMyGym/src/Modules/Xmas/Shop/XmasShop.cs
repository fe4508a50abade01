/*
 * Xmas decoration shop with the id "Xmas", whose items all come from the config's DecorShop list.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Modules.Xmas.Logic;
using JetBrains.Annotations;

namespace GalraLio.MyGym.Modules.Xmas.Shop
{
    [UsedImplicitly]
    public class XmasShop : GalraLio.MyGym.Logic.Shop.Facade.Shop
    {
        public override string Id { get { return "Xmas"; } }

        [Inject]
        public XmasConfig Config { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        /// <summary>
        /// The sell price factor is a tenth of the equipment sell multiplier, so a multiplier of 5
        /// gives 0.5.
        /// </summary>
        public override float SellCoefficient { get { return DataTables.balanceData.Equipment.sellMultiplier / 10f; } }

        protected override void FillItems(ShopSaveModel saveModel)
        {
            // Each DecorShop entry becomes one item via DecorShopItem.Prepare; the save model is
            // not consulted.
            Items.AddRange(Config.DecorShop.Select(DecorShopItem.Prepare));
        }
    }
}

/*
 * Shop identified by Default that appends one bank item per bank config after the base catalogue.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public sealed class DefaultShop : BaseShop
    {

        public override string Id
        {
            get
            {
                return Default;
            }
        }

        protected override void FillItems(ShopSaveModel saveModel)
        {
            base.FillItems(saveModel);
            foreach (BankItemConfig config in DataTables.BankConfig)
            {
                // Null is passed where OneTimeOfferShop passes its injected modifier provider.
                Items.Add(BankShopItem.Parse(config, IapStore, null));
            }
        }

    }
}

/*
 * Shop identified by OneTimeOffer that appends bank items after the base catalogue, parsing each
 * with the injected in-app modifier provider.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public sealed class OneTimeOfferShop : BaseShop
    {
        [Inject]
        public IInAppModifierProvider InAppModifierProvider { private get; set; }

        public override string Id
        {
            get
            {
                return OneTimeOffer;
            }
        }

        protected override void FillItems(ShopSaveModel saveModel)
        {
            base.FillItems(saveModel);
            foreach (BankItemConfig config in DataTables.BankConfig)
            {
                // The provider must already be injected when FillItems runs, or Parse receives
                // null.
                Items.Add(BankShopItem.Parse(config, IapStore, InAppModifierProvider));
            }
        }

    }
}

/*
 * Binds an offer that grants resources. It shows the shop item's price and one
 * ResourceItemViewModel per resource in the offer's first content entry.
 */
using System.Linq;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    [Binding]
    public sealed class OfferWithResourcesViewModel : BaseOfferViewModel
    {
        [Binding]
        public string Price
        {
            get { return price; }
            private set
            {
                if (string.Equals(price, value))
                {
                    return;
                }

                price = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public ObservableList<ResourceItemViewModel> ItemViewModels
        {
            get { return itemViewModels; }
            private set
            {
                if (Equals(itemViewModels, value))
                {
                    return;
                }

                itemViewModels = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The price is always set. If there are no contents, or the first entry has no Resources,
        /// no items are added.
        /// </summary>
        protected override void Init(SpecialOffer offer, OfferShopItem shopItem)
        {
            Price = shopItem.LocalizedPriceString;

            var content = offer.Info.Contents.FirstOrDefault()?.Resources;
            if (content == null)
            {
                return;
            }

            // Each resource type and amount pair becomes one item. Items are appended to the
            // existing list, which is not cleared here.
            foreach (var line in content)
            {
                ItemViewModels.Add(new ResourceItemViewModel(line.Key, line.Value));
            }
        }

        private string price = string.Empty;

        /// <summary>
        /// Created up front so Init can add items straight away.
        /// </summary>
        private ObservableList<ResourceItemViewModel> itemViewModels = new ObservableList<ResourceItemViewModel>();
    }
}

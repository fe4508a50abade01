/*
 * Binds a Christmas special offer to the view. It exposes the shop item's localized price string
 * and a list of reward lines, one per currency entry of the item. Price starts as an empty string,
 * and each setter raises a change only when the value differs.
 */
using GalraLio.MyGym.View.UI.Windows.Offers;
using UnityWeld.Binding;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    [Binding]
    public sealed class ChristmasOfferViewModel : BaseOfferViewModel
    {
        private string _price = string.Empty;

        [Binding]
        public string Price
        {
            get { return _price; }
            private set
            {
                if (string.Equals(_price, value)) return;
                _price = value;
                OnPropertyChanged("Price");
            }
        }

        /// <summary>
        /// Created empty with the instance, so Init can add to it straight away. Bound views follow
        /// each Add through the observable list.
        /// </summary>
        private UnityWeld.Binding.ObservableList<ChristmasOfferItemViewModel> _itemViewModels =
            new UnityWeld.Binding.ObservableList<ChristmasOfferItemViewModel>();

        [Binding]
        public UnityWeld.Binding.ObservableList<ChristmasOfferItemViewModel> ItemViewModels
        {
            get { return _itemViewModels; }
            private set
            {
                if (Equals(_itemViewModels, value)) return;
                _itemViewModels = value;
                OnPropertyChanged("ItemViewModels");
            }
        }

        protected override void Init(SpecialOffer offer, OfferShopItem shopItem)
        {
            // The price and one reward line per currency of the shop item are taken on init.
            Price = shopItem.LocalizedPriceString;
            // Lines are appended to whatever the list already holds. One line is added per
            // currency entry, in the shop item's order.
            foreach (var currency in shopItem.Currencies)
                ItemViewModels.Add(new ChristmasOfferItemViewModel(currency.Type, currency.Amount));
        }
    }
}

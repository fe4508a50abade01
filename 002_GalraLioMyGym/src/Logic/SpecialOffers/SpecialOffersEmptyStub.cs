/*
 * No-op offers provider that reports nothing available and returns a new empty collection on every
 * call, so callers can use the offers interface with no offers existing.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Offers;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOffersEmptyStub : IOffersProvider
    {
        public bool AnyAvailable => false;

        public List<OfferType> FetchPendingOffers()
        {
            return new List<OfferType>();
        }

        public List<IOffer> GetAvailableOffersByType(params OfferType[] types)
        {
            return new List<IOffer>();
        }

        public List<OfferShopItem> ShopItems => new List<OfferShopItem>();

        public IEnumerable<SpecialOffer> GetPendingOffers()
        {
            yield break;
        }
    }
}

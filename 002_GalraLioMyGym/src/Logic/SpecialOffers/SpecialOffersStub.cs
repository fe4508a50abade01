using System.Collections.Generic;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Offers;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    /// <summary>
    /// Offers provider that never has offers: AnyAvailable is false, and every query returns a new
    /// empty list, so callers can iterate without null checks.
    /// </summary>
    public class SpecialOffersStub : IOffersProvider
    {
        public bool AnyAvailable => false;

        public List<OfferType> FetchPendingOffers()
            => new List<OfferType>();

        public List<IOffer> GetAvailableOffersByType(params OfferType[] types)
            => new List<IOffer>();

        public List<OfferShopItem> ShopItems => new List<OfferShopItem>();
    }
}

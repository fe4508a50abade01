/*
 * Options naming which offer types the special offers window should queue and show.
 */
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    public class SpecialOffersWindowOptions : IWindowOptions
    {
        public OfferType[] Offers { get; set; }
    }
}

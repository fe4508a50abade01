/*
 * The special offers window, which hands the requested offer types to its view-model to show one
 * after another. The default options ask for every listed offer type. Background clicks are
 * ignored, and so is cancel, because Window routes cancel through OnBackgroundClick.
 */
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    public class SpecialOffersWindow : Window<SpecialOffersViewModel, SpecialOffersWindowOptions>
    {
        /// <summary>
        /// Returns notUsed instead of the base null.
        /// </summary>
        public override LeanTweenType? TweenType => LeanTweenType.notUsed;

        public override WindowType Type => new SpecialOffers();

        protected override SpecialOffersWindowOptions DefaultOptions => new SpecialOffersWindowOptions()
        {
            Offers = new[]
            {
                OfferType.CrossPromo,
                OfferType.Season,
                OfferType.Generic,
                OfferType.Promo,
                OfferType.UnityPromo,
                OfferType.Remote
            }
        };

        protected override void ParseOptions(SpecialOffersWindowOptions opts)
        {
            ViewModel.ShowOffers(opts.Offers);
        }

        /// <summary>
        /// Leaving this empty also turns off OnCancelPressed, which calls this method in Window.
        /// </summary>
        public override void OnBackgroundClick()
        {
            // do nothing
        }
    }
}

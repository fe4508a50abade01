namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public enum OfferType
    {
        Generic,
        Season,
        Promo,
        Remote,
        CrossPromo,
        UnityPromo,
    }
}

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    /// <summary>
    /// Waiting until activated; then purchased, outdated when its time ends, or suspended.
    /// </summary>
    public enum SpecialOfferState
    {
        Waiting,
        Activated,
        Suspended,
        Purchased,
        Outdated,
    }
}

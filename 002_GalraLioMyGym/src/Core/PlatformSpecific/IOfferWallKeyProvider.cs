namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Gives the platform's key for the offer wall SDK.
    /// </summary>
    public interface IOfferWallKeyProvider
    {
        string OfferWallSDKKey { get; }
    }
}

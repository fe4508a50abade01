namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Gives the platform's game id for the Unity Ads service.
    /// </summary>
    public interface IUnityAdsIdProvider
    {
        string UnityAdsId { get; }
    }
}

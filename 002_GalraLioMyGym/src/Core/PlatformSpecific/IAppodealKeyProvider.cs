namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Gives the platform's key for the Appodeal service.
    /// </summary>
    public interface IAppodealKeyProvider
    {
        string AppodealKey { get; }
    }
}

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Gives the platform's application key and secret for the DevToDev analytics service.
    /// </summary>
    public interface IDevToDevKeysProvider
    {
        string DevToDevKey { get; }
        string DevToDevSecret { get; }
    }
}

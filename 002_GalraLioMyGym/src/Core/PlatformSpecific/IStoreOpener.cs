namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Opens the game's page in the platform's app store.
    /// </summary>
    public interface IStoreOpener
    {
        void OpenStore();
    }
}

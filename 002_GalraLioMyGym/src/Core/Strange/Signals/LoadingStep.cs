namespace GalraLio.MyGym.Core.Strange.Signals
{
    /// <summary>
    /// The startup and loading steps the splash screen shows (PerformingLoadingStep).
    /// </summary>
    public enum LoadingStep
    {
        Connecting,
        Connected,
        Downloading,
        DownloadingFriend,
        Downloaded,
        Loading,
        LoadingScene,
        BuildingRooms,
        Launching,
        Error,
        Stop,
    }
}

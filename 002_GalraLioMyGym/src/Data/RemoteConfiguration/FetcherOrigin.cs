namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// Names the config fetchers are bound and injected under.
    /// </summary>
    public enum FetcherOrigin
    {
        Local,
        Firebase,
        // The remote fetcher is bound under Fb and injected under Firebase: one value, two names.
        Fb = Firebase,
    }
}

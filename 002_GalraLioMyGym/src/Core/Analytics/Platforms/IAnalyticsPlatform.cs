using System.Threading.Tasks;

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    /// <summary>
    /// One analytics service. AnalyticsManager creates each implementation through a public
    /// constructor taking the IAnalyticsPlatformController (where it subscribes to the events it
    /// sends), injects it, and keeps it only when InitAsync answers true.
    /// </summary>
    public interface IAnalyticsPlatform
    {
        Task<bool> InitAsync();
    }
}

namespace GalraLio.MyGym.Core.Custom.api
{
    public interface ITimeObserver
    {
        /// <summary>The current moment, measured from startup.</summary>
        ITimePoint CurrentTimePoint();

        /// <summary>The span from an earlier CurrentTimePoint until now.</summary>
        ITimePoint ElapsedTimePoint(ITimePoint since);
    }
}

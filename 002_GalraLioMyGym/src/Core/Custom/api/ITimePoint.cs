namespace GalraLio.MyGym.Core.Custom.api
{
    /// <summary>
    /// A moment or a span as ITimeObserver measures it, in seconds: TimeSince is real time, and
    /// TimePause the part of it during which the game's frame clock stood still (the game was
    /// frozen in a long frame or not running, e.g. in the background).
    /// </summary>
    public interface ITimePoint
    {
        float TimeSince { get; }

        float TimePause { get; }
    }
}

namespace GalraLio.MyGym.Core.Custom.api
{
    /// <summary>
    /// One command profiler entry: the command's name, its time and frozen time in seconds, and
    /// the stage measured ("execute", "retrain" or "release").
    /// </summary>
    public interface ICommandLog
    {
        string name { get; }

        float time { get; }

        float pause { get; }

        string react { get; }
    }
}

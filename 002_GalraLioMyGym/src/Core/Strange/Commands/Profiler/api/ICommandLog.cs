namespace GalraLio.MyGym.Core.Strange.Commands.Profiler.api
{
    /// <summary>
    /// The profiler's log entry; the members are those of the base-layer Custom.api.ICommandLog,
    /// under which the profiler collects and hands out its logs.
    /// </summary>
    public interface ICommandLog : Custom.api.ICommandLog
    {
    }
}

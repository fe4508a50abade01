namespace GalraLio.MyGym.Core.Strange.Commands.Profiler.imp
{
    /// <summary>
    /// The signal command binder with CommandBinderProfiler's timing checkpoints: a watch starts
    /// before each Execute and a checkpoint is taken when the command is released, and also when
    /// it goes into retain. The command binder it builds on reacts to signals itself.
    /// </summary>
    public class SignalCommandBinderProfiled : CommandBinderProfiler
    {
    }
}

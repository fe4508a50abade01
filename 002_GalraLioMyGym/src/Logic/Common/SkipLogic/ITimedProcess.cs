using System;

namespace GalraLio.MyGym.Logic.Common.SkipLogic
{
    /// <summary>
    /// A running timer: when it ends, how long it runs in all and how many seconds are left.
    /// </summary>
    public interface ITimedProcess
    {
        DateTime EndTime { get; }
        float TotalTime { get; }
        float TimeLeft { get; }
    }
}

/*
 * Drains the profiler's collected command logs and sends each one as a CommandProfiler analytics
 * event. ToClear swaps in a fresh list, so each log goes out once.
 */
using System;
using System.Linq;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Commands.Profiler.api;

namespace GalraLio.MyGym.Core.Strange.Commands.Profiler
{
    public class SendCommandProfilerLogsToAnalytics : Command
    {
        [Inject]
        public IAnalytics Analytics { get; set; }
        [Inject]
        public api.ICommandProfiler Profiler{ get; set; }

        public override void Execute()
        {
            foreach (var log in Profiler.ToClear)
            {
                string react = log.react;
                // The command name keeps only the part after the last dot, and Math.Round uses
                // banker's rounding, so a time of 2.5 is sent as 2.
                Analytics.GameEvent("CommandProfiler",
                    new GameEventParam("Command", log.name.Split('.').Last()),
                    new GameEventParam("State", react),
                    new GameEventParam("Time", Math.Round(log.time)),
                    new GameEventParam("Pause", Math.Round(log.pause))
                  );
            }
        }
    }
}

/*
 * Times commands from a start point to later checkpoints and collects the results as logs.
 * StartWatch stores a start point per command. CheckPointWatch measures elapsed time, labels it,
 * appends a log and optionally prints it, keeping the entry while the command is retained and
 * removing it otherwise. ToClear hands over the collected logs and starts a new list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using strange.extensions.command.api;
using GalraLio.MyGym.Core.Custom.api;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Profiler.imp
{
    public class CommandProfiler : api.ICommandProfiler
    {
        /// <summary>
        /// Keyed by command instance, so there is one entry per running or retained command.
        /// </summary>
        private readonly Dictionary<ICommand, CommandTimePoint> stack = new Dictionary<ICommand, CommandTimePoint>();

        [Inject]
        public ITimeObserver TimeObserver { get; set; }
        public List<ICommandLog> Logs { get; private set; } = new List<ICommandLog>();
        public List<ICommandLog> ToClear
        {
            get
            {
                var last = Logs;
                Logs = new List<ICommandLog>();
                return last;
            }
        }

        public bool PrintToConsole { private get; set; }
        public float WarningTime { private get; set; } = 0.5f;

        public void StartWatch(ICommand command)
        {
            // A second start for a command that is still tracked only logs a warning and keeps the
            // first start time.
            if (stack.ContainsKey(command))
            {
                Debug.LogWarning($"Already [{command}]");
                return;
            }
            stack[command] = new CommandTimePoint(TimeObserver.CurrentTimePoint());
        }

        public void CheckPointWatch(ICommand command)
        {
            if (!stack.TryGetValue(command, out var stackPoint))
            {
                Debug.LogWarning($"Unset  <color=red>[{command}]</color>");
                return;
            }

            // The label is 'release' if a retain point was recorded earlier, 'retrain' if the
            // command is currently retained, and 'execute' otherwise.
            var react = stackPoint.HasRetain ? "release" : command.retain ? "retrain" : "execute";
            ITimePoint point;

            if (command.retain)
            {
                stackPoint.timeRetain = TimeObserver.CurrentTimePoint();
                point = TimeObserver.ElapsedTimePoint(stackPoint.timeSince);
            }
            else
            {
                // After a retain, time is measured from the retain point: a command started at 0s,
                // retained at 1s and released at 3s logs 1s and then 2s.
                point = TimeObserver.ElapsedTimePoint(stackPoint.HasRetain
                    ? stackPoint.timeRetain
                    : stackPoint.timeSince);
            }
            Logs.Add(new CommandLog($"{command}", point.TimeSince, point.TimePause, react));
            if (PrintToConsole)
            {
                StringBuilder stringBuilder = new StringBuilder(
                        point.TimeSince.ToString("N2", CultureInfo.InvariantCulture))
                    .Append("s ");

                // Times under WarningTime, 0.5s by default, log normally in green; longer ones log
                // as warnings.
                if (point.TimeSince < WarningTime)
                    Debug.Log(stringBuilder.Append("<color=green>").Append("[").Append(command)
                        .Append("]</color> ").Append(react));
                else
                    Debug.LogWarning(stringBuilder.Append("<color=brown>").Append("[").Append(command)
                        .Append("]</color> ").Append(react));
            }

            if (!command.retain)
            {
                stack.Remove(command);
            }
        }
    }

    struct CommandLog : api.ICommandLog
    {
        public CommandLog(string command, float time, float pause, string react)
        {
            this.name = command;
            this.time = time;
            this.react = react;
            this.pause = pause;
        }
        public string name { get; }
        public float time { get; }
        public float pause { get; }
        public string react { get; }
    }

    /// <summary>
    /// This is a class so that setting timeRetain on the dictionary value persists without storing
    /// it back.
    /// </summary>
    class CommandTimePoint
    {
        public ITimePoint timeRetain;

        public readonly ITimePoint timeSince;

        public CommandTimePoint(ITimePoint timeSincePointPoint)
        {
            this.timeSince = timeSincePointPoint;
        }

        public bool HasRetain => timeRetain != null;
    }
}

/*
 * Extends Strange's CommandBinder to time every command. executeCommand starts a watch in the
 * injected profiler before Execute, and ReleaseCommand adds a checkpoint on each release path.
 * Around those checkpoints, the release logic returns pooled commands, drops finished standalone
 * commands and advances a sequence to its next step.
 */
using strange.extensions.command.api;
using strange.extensions.command.impl;
using System.Linq;
using GalraLio.MyGym.Core.Custom.api;
using GalraLio.MyGym.Core.Strange.Commands.Profiler.api;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Profiler.imp
{
    public class CommandBinderProfiler : CommandBinder
    {
        [Inject]
        public api.ICommandProfiler CommandProfiler { get; set; }

        public override void ReleaseCommand(ICommand command)
        {
            if (!command.retain)
            {
                var type = command.GetType();
                if (usePooling && pools.ContainsKey(type))
                {
                    pools[type].ReturnInstance(command);
                    stopWatchExecute(command);
                }
                if (activeCommands.Contains(command))
                {
                    stopWatchExecute(command);
                    activeCommands.Remove(command);
                }
                else if (activeSequences.ContainsKey(command))
                {
                    stopWatchExecute(command);
                    var binding = activeSequences[command];
                    var data = command.data;
                    activeSequences.Remove(command);
                    // The sequence continues at sequenceId + 1, using the data carried by the
                    // released command.
                    next(binding, data, command.sequenceId + 1);
                }
            }
            else
            {
                // A still-retained command gets a checkpoint that records its retain time, so the
                // later release measures from there.
                stopWatchExecute(command);
            }
        }

        protected override void executeCommand(ICommand command)
        {
            if (command == null) return;
            CommandProfiler.StartWatch(command);
            command.Execute();
        }

        private void stopWatchExecute(ICommand command)
        {
            CommandProfiler.CheckPointWatch(command);
        }
    }
}

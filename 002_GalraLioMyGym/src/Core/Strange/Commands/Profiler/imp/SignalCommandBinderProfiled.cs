using strange.extensions.command.api;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Profiler.imp
{
    /// <summary>
    /// The signal command binder with the same timing checkpoints as CommandBinderProfiler: a watch
    /// starts before each Execute and a checkpoint is taken when the command is released, and also
    /// when it goes into retain.
    /// </summary>
    public class SignalCommandBinderProfiled : SignalCommandBinder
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
                    CommandProfiler.CheckPointWatch(command);
                }
                if (activeCommands.Contains(command))
                {
                    CommandProfiler.CheckPointWatch(command);
                    activeCommands.Remove(command);
                }
                else if (activeSequences.ContainsKey(command))
                {
                    CommandProfiler.CheckPointWatch(command);
                    var binding = activeSequences[command];
                    var data = command.data;
                    activeSequences.Remove(command);
                    next(binding, data, command.sequenceId + 1);
                }
            }
            else
            {
                CommandProfiler.CheckPointWatch(command);
            }
        }

        protected override void executeCommand(ICommand command)
        {
            if (command == null) return;
            CommandProfiler.StartWatch(command);
            command.Execute();
        }
    }
}

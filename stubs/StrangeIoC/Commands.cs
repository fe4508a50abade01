// Stand-in for StrangeIoC (strange.extensions.command, strange.extensions.pool): commands bound to
// signals (or any key), run together or in sequence; Retain holds a sequence until Release, Fail stops it.
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.pool.api;
using strange.extensions.signal.api;

namespace strange.extensions.pool.api
{
    public interface IPool
    {
        void ReturnInstance(object value);
    }
}

namespace strange.extensions.command.api
{
    public interface ICommand
    {
        void Execute();
        bool retain { get; }
        /// <summary>What the command was run with: the signal's arguments as object[] for signals.</summary>
        object data { get; set; }
        /// <summary>The command's place in its sequence.</summary>
        int sequenceId { get; set; }
        ICommandBinder commandBinder { get; set; }
    }

    public interface ICommandBinder
    {
        ICommandBinding Bind<T>();
        ICommandBinding Bind(object key);
        void ReleaseCommand(ICommand command);
        /// <summary>Ends the sequence the command runs in; later releases of it do not go on.</summary>
        void Stop(ICommand command);
        /// <summary>Unbinds everything and stops listening to signals (the context is gone).</summary>
        void UnbindAll();
    }

    public interface ICommandBinding
    {
        object key { get; }
        IList<Type> commands { get; }
        bool isSequence { get; }
        ICommandBinding To<T>();
        ICommandBinding To(Type command);
        ICommandBinding InSequence();
        ICommandBinding InParallel();
    }
}

namespace strange.extensions.command.impl
{
    public abstract class Command : ICommand
    {
        public bool retain { get; private set; }
        public object data { get; set; }
        public int sequenceId { get; set; }
        public ICommandBinder commandBinder { get; set; }

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        public abstract void Execute();

        public void Retain() { retain = true; }

        public void Release()
        {
            retain = false;
            commandBinder?.ReleaseCommand(this);
        }

        public void Fail() => commandBinder?.Stop(this);
    }

    public class CommandBinding : ICommandBinding
    {
        private readonly List<Type> list = new List<Type>();

        public CommandBinding(object key) { this.key = key; }

        public object key { get; }
        public IList<Type> commands => list;
        public bool isSequence { get; private set; }

        public ICommandBinding To<T>() => To(typeof(T));
        public ICommandBinding To(Type command) { list.Add(command); return this; }
        public ICommandBinding InSequence() { isSequence = true; return this; }
        public ICommandBinding InParallel() { isSequence = false; return this; }
    }

    /// <summary>Binds keys to commands. A key that is a signal type is taken from the injection binder
    /// (bound there as a singleton if it is not bound yet) and each dispatch runs the commands.</summary>
    public class CommandBinder : ICommandBinder
    {
        private readonly Dictionary<object, ICommandBinding> bindings = new Dictionary<object, ICommandBinding>();
        private readonly Dictionary<object, (IBaseSignal signal, Action<IBaseSignal, object[]> listener)> hooks =
            new Dictionary<object, (IBaseSignal, Action<IBaseSignal, object[]>)>();

        protected readonly Dictionary<Type, IPool> pools = new Dictionary<Type, IPool>();
        protected readonly HashSet<ICommand> activeCommands = new HashSet<ICommand>();
        protected readonly Dictionary<ICommand, ICommandBinding> activeSequences = new Dictionary<ICommand, ICommandBinding>();
        protected bool usePooling = true;

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        public ICommandBinding Bind<T>() => Bind(typeof(T));

        public virtual ICommandBinding Bind(object key)
        {
            if (bindings.TryGetValue(key, out var existing)) return existing;
            var binding = bindings[key] = new CommandBinding(key);
            if (key is Type type && typeof(IBaseSignal).IsAssignableFrom(type))
            {
                if (injectionBinder.GetBinding(type) == null) injectionBinder.Bind(type).ToSingleton();
                var signal = (IBaseSignal)injectionBinder.GetInstance(type);
                Action<IBaseSignal, object[]> listener = (s, args) => ReactTo(key, args);
                signal.AddSignalListener(listener);
                hooks[key] = (signal, listener);
            }
            return binding;
        }

        public virtual void Unbind(object key)
        {
            bindings.Remove(key);
            if (hooks.TryGetValue(key, out var hook)) hook.signal.RemoveSignalListener(hook.listener);
            hooks.Remove(key);
        }

        public void UnbindAll()
        {
            foreach (var key in bindings.Keys.ToList()) Unbind(key);
        }

        public virtual void ReactTo(object key, object data = null)
        {
            if (!bindings.TryGetValue(key, out var binding)) return;
            if (binding.isSequence)
            {
                next(binding, data, 0);
                return;
            }
            foreach (var type in binding.commands.ToList())
            {
                var command = createCommand(type, binding, data, 0);
                activeCommands.Add(command);
                executeCommand(command);
                ReleaseCommand(command);
            }
        }

        /// <summary>Runs the sequence's command at <paramref name="depth"/>, or ends the sequence past its last one.</summary>
        protected virtual void next(ICommandBinding binding, object data, int depth)
        {
            if (depth >= binding.commands.Count) return;
            var command = createCommand(binding.commands[depth], binding, data, depth);
            activeSequences[command] = binding;
            executeCommand(command);
            ReleaseCommand(command);
        }

        protected virtual void executeCommand(ICommand command)
        {
            if (command == null) return;
            command.Execute();
        }

        /// <summary>Called after every Execute and on Release: a command no longer retained goes back to
        /// its pool and its sequence goes on with the next command.</summary>
        public virtual void ReleaseCommand(ICommand command)
        {
            if (command.retain) return;
            if (activeCommands.Remove(command)) return;
            if (activeSequences.TryGetValue(command, out var binding))
            {
                activeSequences.Remove(command);
                next(binding, command.data, command.sequenceId + 1);
            }
        }

        public virtual void Stop(ICommand command)
        {
            activeSequences.Remove(command);
            activeCommands.Remove(command);
        }

        /// <summary>A new (or pooled) command, injected with the signal's arguments by their types.</summary>
        protected virtual ICommand createCommand(Type type, ICommandBinding binding, object data, int depth)
        {
            Dictionary<Type, object> extras = null;
            if (data is object[] args && hooks.TryGetValue(binding.key, out var hook))
            {
                extras = new Dictionary<Type, object>();
                var types = hook.signal.GetTypes();
                for (int i = 0; i < types.Count && i < args.Length; i++)
                    if (!extras.ContainsKey(types[i])) extras[types[i]] = args[i];
            }
            var command = (ICommand)((Injector)injectionBinder.injector).Instantiate(type, null, extras);
            command.commandBinder = this;
            command.data = data;
            command.sequenceId = depth;
            return command;
        }
    }

    /// <summary>The command binder contexts use by default; signals are handled by <see cref="CommandBinder"/> itself.</summary>
    public class SignalCommandBinder : CommandBinder { }
}

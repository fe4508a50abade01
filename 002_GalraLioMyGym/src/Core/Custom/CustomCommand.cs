/*
 * Builds dependency-ordered startup flows on top of Strange command bindings. CustomFlowBinder
 * collects modules through Bind, To and Wait, and Resolve then generates signal types with
 * TypeFactory and binds them. The entry signal fans out in parallel to generated start-key
 * transport commands. Each module's generated emitter runs the module's commands in sequence,
 * followed by a release-key transport command. CustomFlowCommand takes an injected Info string and
 * looks it up in the binder's register to mark a module started or ready; a module starts only
 * when every module matched by its guard mask is ready.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Configuration;
using GalraLio.MyGym.Utils;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Custom
{
    /// <summary>
    /// Carries the text that DynamicTransportCommand dispatches.
    /// </summary>
    public class InstallModuleChannel : Signal<string>
    {
        
    }
    public class DynamicTransportCommand : Command
    {
        [Inject] public InstallModuleChannel channel { get; set; }
        public override void Execute()
        {
            // CustomFlowCommand compares such text against a module's StartKey and ReleaseKey, so
            // a generated subclass is expected to yield one of those keys here.
            channel.Dispatch(this.ToString());
        }
    }


    public class FlowModule
    {
        public Type Emitter;
        public ID Id;
        /// <summary>
        /// Ready and HasStart are written by CustomFlowCommand and read across modules when
        /// deciding what may start next.
        /// </summary>
        public volatile bool Ready;
        public volatile bool HasStart;

        public string StartKey { get { return "Dynamic.StartupModule_" + _identifier; } }
        public string ReleaseKey { get { return "Dynamic.ReleaseModule_" + _identifier; } }

        
        readonly List<Type> commands;
        private string _identifier;
        private ID _guard;

        public FlowModule(string identifier,Type signal,ID id)
        {
            Id = id;
            Emitter = signal;
            _identifier = identifier;
            commands = new List<Type>();
        }

        public void To<TCommand>() where TCommand : ICommand
        {
            commands.Add(typeof(TCommand));
        }

        public void Join(Type processor, ICommandBinder contextCommandBinder)
        {
            ICommandBinding binding = contextCommandBinder.Bind(Emitter);
            foreach (var command in commands)
            {
                binding.To(command);
            }
            // The release transport command is bound last and the binding runs in sequence, so a
            // module reports ready only after its own commands finish.
            binding.To(TypeFactory.CreateType(ReleaseKey, processor, "Module")).InSequence();
        }
        
        public void Guard(ID mask)
        {
            _guard = mask;
        }

        public bool IsSet(ID id)
        {
            // True when the guard mask and the id have any bit in common, meaning this module
            // waits on the module with that Id.
            return (_guard & id) != 0;
        }
    }


    public class CustomFlowBinder
    {

        private Type emitterType;
        private Type releaseType;
        private FlowModule _currentModule;
        /// <summary>
        /// Static counter shared by all binders, so keys from different binder instances do not
        /// collide.
        /// </summary>
        private static int UniqueDynamicIndex;
        
        [Inject] public ICommandBinder commandBinder { get; set; }
        [Inject] public IInjectionBinder injectionBinder { get; set; }
        Dictionary<string,FlowModule> modules = new Dictionary<string, FlowModule>(); 
        Dictionary<string, FlowModule> register = new Dictionary<string, FlowModule>();


        public Type releaseEmitterType;

        private string currentIndex;
        public CustomFlowBinder()
        {
            currentIndex = (UniqueDynamicIndex++).ToString();
        }


        public CustomFlowBinder Emitter<TSignal>()
        {
            emitterType = typeof(TSignal);
            return this;
        }

        public CustomFlowBinder After<TSignal>()
        {
            releaseType = typeof(TSignal);
            return this;
        }


        public CustomFlowBinder Bind(ID flowId,string identifier="")
        {
            if (string.IsNullOrEmpty(identifier))
            {
                // An unnamed module is numbered by the current count; the second unnamed Bind on
                // binder 0 becomes "Binder0_1".
                identifier = modules.Count.ToString();
            }
            
            identifier = "Binder"+currentIndex+"_" + identifier;
            // A repeated identifier reuses the existing module, so later To calls add to it and
            // the register is not filled twice.
            if (!modules.TryGetValue(identifier, out _currentModule))
            {
                _currentModule = new FlowModule(identifier, null, flowId);         
                register.Add(_currentModule.StartKey, _currentModule);
                register.Add(_currentModule.ReleaseKey, _currentModule);
                modules.Add(identifier, _currentModule);
            }

            return this;
        }

        public CustomFlowBinder To<TCommand>() where TCommand : ICommand
        {
            if (_currentModule == null)
            {
                // To and Wait act on the module selected by the last Bind, so Bind must come
                // first.
                throw new ConfigurationException(string.Format("Please create the flow. Need use {0}.Bind() ",this));        
            }
            _currentModule.To<TCommand>();
            return this;
        }


        public CustomFlowBinder Resolve()
        {
            var modulesType = typeof(DynamicTransportCommand);

            foreach (var keyValue in modules)
            {
                // Uses genericType, so Generic must be called before Resolve.
                keyValue.Value.Emitter = TypeFactory.CreateType(keyValue.Key, genericType, "Module");
                keyValue.Value.Join(modulesType,commandBinder);
            }


            var start = commandBinder.Bind(emitterType);
            foreach (var flowModule in modules)
            {
                start.To(TypeFactory.CreateType(flowModule.Value.StartKey, modulesType, "Module"));
            }
            // All start commands run in parallel; CustomFlowCommand then holds back the modules
            // whose dependencies are not ready yet.
            start.InParallel();

            if (releaseType != null)
            {
                releaseEmitterType = TypeFactory.CreateType("InstallRelease"+currentIndex, genericType, "Module");
                // The release signal is created only when After was used; CustomFlowCommand
                // dispatches it once all modules are ready.
                commandBinder.Bind(releaseEmitterType).To(releaseType);
            }
           
            return this;
        }

        private Type genericType;
        public CustomFlowBinder Generic<TType>()
        {
            genericType = typeof(TType);
            return this;
        }

        public FlowModule GetModule(string infoType)
        {
            if (!register.TryGetValue(infoType, out var module))
            {
                // Info values that match no key are ignored by CustomFlowCommand.
                return null;
            }
            return module;
        }

        public Dictionary<string, FlowModule> Modules { get { return modules; } }

        public CustomFlowBinder Wait(ID mask)
        { 
            if (_currentModule == null)
            {
                throw new ConfigurationException(string.Format("Please create the flow. Need use {0}.Bind() ", this));
            }
            
            // A later Wait on the same module replaces the earlier mask rather than combining with
            // it.
            _currentModule.Guard(mask);
            return this;
        }
    }

    public class CustomFlowCommand : Command
    {
        [Inject] public string Info { get; set; }
        [Inject] public CustomFlowBinder FlowBinder { get; set; }

        public override void Execute()
        {
            var emitterModule = FlowBinder.GetModule(Info);
            if (emitterModule==null)
            {
                return;
            }

            // A start key means a request to start the module; any other registered key is its
            // release key.
            if (emitterModule.StartKey.Equals(Info))
            {
                // HasStart stops a module from being started twice, whether by the entry signal or
                // by a dependency completing.
                if (emitterModule.HasStart)
                {
                    return;
                }
                //Check dependency of the ids/states.
                if (FlowBinder.Modules.Any(mod => !mod.Value.Ready && emitterModule.IsSet(mod.Value.Id)))
                {
                    //We got some emitter of modules that is not ready yet.
                    return;
                }
                
                // Marked before dispatching so a nested run of this command sees the module as
                // already started.
                emitterModule.HasStart = true;
                (injectionBinder.GetInstance(emitterModule.Emitter) as Signal)?.Dispatch();
                return;
            }
            
            // A repeated release for the same module is ignored, so its dependents are not
            // re-checked.
            if (emitterModule.Ready)
            {
                return;
            }
            
            emitterModule.Ready = true;

            // Candidates are the modules that wait on this module's Id and have not started yet.
            var nexts = FlowBinder.Modules.Where(entry => entry.Value.IsSet(emitterModule.Id) && !entry.Value.HasStart);

            foreach (var nextModule in nexts)
            {
                // A candidate starts only if none of the modules it waits on is still not ready.
                if (!FlowBinder.Modules.Any(entry => nextModule.Value.IsSet(entry.Value.Id) && !entry.Value.Ready))
                {
                    nextModule.Value.HasStart = true;
                    (injectionBinder.GetInstance(nextModule.Value.Emitter) as Signal)?.Dispatch();
                }
            }


            //It was the last command 
            if (FlowBinder.Modules.All(entry => entry.Value.Ready) && FlowBinder.releaseEmitterType != null)
            {
                (injectionBinder.GetInstance(FlowBinder.releaseEmitterType) as Signal)?.Dispatch();    
            }
        }
    }
}

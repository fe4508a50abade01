/*
 * Base class for app-context installers. ExecuteAfterBind stores the binder and then calls the
 * overridable hook. Subclasses can then call RegisterObjectToConfigure, which binds a new instance
 * cross-context, injects it and passes it to the configurable provider.
 */
using GalraLio.MyGym.Data.RemoteConfiguration;
using strange.extensions.command.api;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Modules
{
    public abstract class AppContextInstaller : IContextInstaller
    {
        [Inject] public IConfigurableProvider ConfigurableProvider { get; set; }

        protected IInjectionBinder InjectionBinder;

        public void ExecuteAfterBind(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
        {
            InjectionBinder = injectionBinder;

            ExecuteAfterBind();
        }

        protected virtual void ExecuteAfterBind()
        {
        }

        /// <summary>
        /// Works only after ExecuteAfterBind has stored InjectionBinder; before that the field is
        /// null.
        /// </summary>
        protected T RegisterObjectToConfigure<T>() where T : new()
        {
            var t = new T();
            InjectionBinder.Bind<T>().ToValue(t).CrossContext();
            InjectionBinder.injector.Inject(t, false);

            ConfigurableProvider.AddObjectToConfigure(t);
            return t;
        }
    }
}

using strange.extensions.injector.api;

namespace GalraLio.MyGym.Core.Strange
{
    /// <summary>
    /// A scene object that gives access to its context's injection binder, for objects created
    /// outside the injector (see InjectableFsmStateAction).
    /// </summary>
    public interface IBinderProvider
    {
        IInjectionBinder Binder { get; }
    }
}

// Stand-in for StrangeIoC: namespaces some game files import without calling anything in them.
// Each needs one type to exist; these are empty markers.

namespace strange.extensions.promise.api
{
    /// <summary>Marker only: imported by a few tutorial files, nothing in it is used.</summary>
    public interface IPromise { }
}

namespace StrangeIoC.scripts.strange.extensions.injection.impl
{
    /// <summary>Marker only: imported by two logic files, nothing in it is used.</summary>
    public static class InjectionNamespace { }
}

// Stand-in for StrangeIoC (strange.extensions.implicitBind): binds the classes marked [Implements]
// found under given namespaces, as singletons of the context.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using strange.extensions.injector.api;

namespace strange.extensions.implicitBind.api
{
    public interface IImplicitBinder
    {
        /// <summary>Scans the assemblies that use this library; "" stands for every namespace.</summary>
        void ScanForAnnotatedClasses(params string[] usingNamespaces);
    }
}

namespace strange.extensions.implicitBind.impl
{
    using strange.extensions.implicitBind.api;

    public class ImplicitBinder : IImplicitBinder
    {
        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        public void ScanForAnnotatedClasses(params string[] usingNamespaces)
        {
            var types = Assemblies().SelectMany(LoadableTypes)
                .Where(t => usingNamespaces.Any(ns => ns == "" || t.Namespace == ns || (t.Namespace ?? "").StartsWith(ns + ".")));
            foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(ImplementsAttribute), false)))
                injectionBinder.Bind(type).To(type).ToSingleton();
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>The loaded assemblies that reference this library, and the ones they reference in turn
        /// (loading those), since only they can carry its attributes.</summary>
        private static IEnumerable<Assembly> Assemblies()
        {
            var self = typeof(ImplicitBinder).Assembly;
            var selfName = self.GetName().Name;
            var found = new Dictionary<string, Assembly>();
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                var assembly = queue.Dequeue();
                if (assembly.IsDynamic || !seen.Add(assembly.FullName)) continue;
                var refs = assembly.GetReferencedAssemblies();
                if (assembly != self && refs.All(r => r.Name != selfName)) continue;
                found[assembly.FullName] = assembly;
                foreach (var r in refs)
                {
                    if (seen.Contains(r.FullName)) continue;
                    try { queue.Enqueue(Assembly.Load(r)); }
                    catch (Exception) { }
                }
            }
            return found.Values;
        }
    }
}

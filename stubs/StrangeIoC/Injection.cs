// Stand-in for StrangeIoC (strange.extensions.injector): the injection binder, its bindings and the
// injector that fills [Inject] members and calls [PostConstruct] methods. Written from the game's calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using strange.extensions.injector.impl;

namespace strange.extensions.injector.api
{
    public interface IInjectionBinder
    {
        IInjector injector { get; set; }
        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type key);
        IInjectionBinding GetBinding<T>(object name = null);
        IInjectionBinding GetBinding(Type key, object name = null);
        void Unbind<T>(object name = null);
        T GetInstance<T>();
        T GetInstance<T>(object name);
        object GetInstance(Type key);
        object GetInstance(Type key, object name);
    }

    public interface IInjectionBinding
    {
        IInjectionBinding Bind<T>();
        IInjectionBinding To<T>();
        /// <summary>A Type binds that class; any other object (null included) binds that value.</summary>
        IInjectionBinding To(object o);
        IInjectionBinding ToValue(object o);
        IInjectionBinding ToSingleton();
        IInjectionBinding ToName(object name);
        IInjectionBinding CrossContext();
    }

    public interface IInjector
    {
        object Inject(object target);
        object Inject(object target, bool attemptConstructorInjection);
        /// <summary>Clears the target's [Inject] members.</summary>
        void Uninject(object target);
    }

    public class InjectionException : Exception
    {
        /// <summary>
        /// Carries only a message, while StrangeIoC's InjectionException also records an
        /// InjectionExceptionType that names the kind of failure.
        /// </summary>
        public InjectionException(string message) : base(message) { }
    }
}

namespace strange.extensions.injector.impl
{
    using strange.extensions.injector.api;

    public class InjectionBinder : IInjectionBinder
    {
        private readonly Dictionary<Type, List<InjectionBinding>> bindings = new Dictionary<Type, List<InjectionBinding>>();

        public InjectionBinder() { injector = new Injector(this); }

        public IInjector injector { get; set; }

        /// <summary>The first context's binder, whose cross-context bindings this one also sees; null in the first context.</summary>
        public InjectionBinder CrossContextBinder { get; set; }

        public IInjectionBinding Bind<T>() => Bind(typeof(T));
        public virtual IInjectionBinding Bind(Type key) => new InjectionBinding(this).Bind(key);

        internal void Register(Type key, InjectionBinding binding)
        {
            if (!bindings.TryGetValue(key, out var list)) bindings[key] = list = new List<InjectionBinding>();
            list.Remove(binding);
            list.Add(binding);
        }

        /// <summary>The latest binding of the key with that name: this binder's first, then the cross-context ones.</summary>
        public IInjectionBinding GetBinding<T>(object name = null) => GetBinding(typeof(T), name);
        public IInjectionBinding GetBinding(Type key, object name = null) =>
            Find(key, name, false) ?? CrossContextBinder?.Find(key, name, true);

        private InjectionBinding Find(Type key, object name, bool crossOnly)
        {
            if (!bindings.TryGetValue(key, out var list)) return null;
            for (int i = list.Count - 1; i >= 0; i--)
                if (Equals(list[i].name, name) && (!crossOnly || list[i].isCrossContext)) return list[i];
            return null;
        }

        public void Unbind<T>(object name = null) => Unbind(typeof(T), name);
        public virtual void Unbind(Type key, object name = null)
        {
            if (!bindings.TryGetValue(key, out var list)) return;
            foreach (var b in list.Where(b => Equals(b.name, name)).ToList())
            {
                list.Remove(b);
                if (b.isCrossContext && CrossContextBinder != null) CrossContextBinder.Remove(key, b);
            }
        }

        internal void Remove(Type key, InjectionBinding binding)
        {
            if (bindings.TryGetValue(key, out var list)) list.Remove(binding);
        }

        /// <summary>Drops from the cross-context binder the bindings this binder put there (the context is gone).</summary>
        public void ReleaseCrossContextBindings()
        {
            if (CrossContextBinder == null) return;
            foreach (var pair in bindings)
                foreach (var b in pair.Value.Where(b => b.isCrossContext)) CrossContextBinder.Remove(pair.Key, b);
        }

        public T GetInstance<T>() => (T)GetInstance(typeof(T), null);
        public T GetInstance<T>(object name) => (T)GetInstance(typeof(T), name);
        public object GetInstance(Type key) => GetInstance(key, null);
        public virtual object GetInstance(Type key, object name)
        {
            var binding = (InjectionBinding)GetBinding(key, name)
                ?? throw new InjectionException($"No binding for {key}{(name == null ? "" : $" named '{name}'")}.");
            return binding.GetInstance(this);
        }
    }

    public class InjectionBinding : IInjectionBinding
    {
        private readonly InjectionBinder binder;
        private readonly List<Type> keys = new List<Type>();
        private Type implementation;
        private object value;
        private bool hasValue, isSingleton, valueChecked;

        public InjectionBinding(InjectionBinder binder) { this.binder = binder; }

        public object name { get; private set; }
        public bool isCrossContext { get; private set; }

        public IInjectionBinding Bind<T>() => Bind(typeof(T));
        public IInjectionBinding Bind(Type key)
        {
            keys.Add(key);
            binder.Register(key, this);
            if (isCrossContext) binder.CrossContextBinder?.Register(key, this);
            return this;
        }

        public IInjectionBinding To<T>() => To(typeof(T));
        public IInjectionBinding To(object o)
        {
            if (o is Type type) implementation = type;
            else ToValue(o);
            return this;
        }

        public IInjectionBinding ToValue(object o)
        {
            value = o;
            hasValue = true;
            valueChecked = false;
            return this;
        }

        public IInjectionBinding ToSingleton() { isSingleton = true; return this; }
        public IInjectionBinding ToName(object bindingName) { name = bindingName; return this; }

        public IInjectionBinding CrossContext()
        {
            if (isCrossContext) return this;
            isCrossContext = true;
            foreach (var key in keys) binder.CrossContextBinder?.Register(key, this);
            return this;
        }

        /// <summary>The bound value (injected the first time it is handed out, unless already injected),
        /// the singleton made once, or a new instance each call. Made by the binder the binding belongs to,
        /// except an instance of a cross-context binding asked for through another context's binder (a new
        /// one, or the singleton when that ask is its first): that one is injected from the asking binder
        /// first (its own and the cross-context bindings), then from the owning one.</summary>
        internal object GetInstance(InjectionBinder requester = null)
        {
            var inj = (Injector)binder.injector;
            if (hasValue)
            {
                if (!valueChecked)
                {
                    valueChecked = true;
                    if (value != null && !Injector.WasInjected(value)) inj.Inject(value);
                }
                return value;
            }
            var type = implementation ?? keys[0];
            var maker = requester == null || requester == binder ? inj : new Injector(requester) { fallback = binder };
            if (!isSingleton)
                return maker.Instantiate(type, null, null);
            return maker.Instantiate(type, made => { value = made; hasValue = true; valueChecked = true; }, null);
        }
    }

    public class Injector : IInjector
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConditionalWeakTable<object, object> injected = new ConditionalWeakTable<object, object>();
        private static readonly ConcurrentDictionary<Type, Plan> plans = new ConcurrentDictionary<Type, Plan>();

        private sealed class Plan
        {
            public readonly List<(MemberInfo member, Type type, object name)> members = new List<(MemberInfo, Type, object)>();
            public readonly List<MethodInfo> postConstructs = new List<MethodInfo>();
        }

        public Injector(IInjectionBinder binder) { this.binder = binder; }

        public IInjectionBinder binder { get; set; }

        /// <summary>The binder asked for keys <see cref="binder"/> has no binding of (see InjectionBinding.GetInstance).</summary>
        internal IInjectionBinder fallback;

        internal static bool WasInjected(object target) => injected.TryGetValue(target, out _);

        public object Inject(object target) => Inject(target, null);
        /// <summary>
        /// The flag is ignored and only the members are injected, whereas StrangeIoC, given true,
        /// may first rebuild the target through its injectable constructor.
        /// </summary>
        public object Inject(object target, bool attemptConstructorInjection) => Inject(target, null);

        /// <summary>Fills the [Inject] members, taking unnamed ones whose type is a key of
        /// <paramref name="extras"/> from there, then calls the [PostConstruct] methods.</summary>
        internal object Inject(object target, IDictionary<Type, object> extras)
        {
            if (target == null) return null;
            injected.AddOrUpdate(target, null);
            var plan = plans.GetOrAdd(target.GetType(), MakePlan);
            foreach (var (member, type, name) in plan.members)
            {
                object v;
                try { v = Resolve(type, name, extras); }
                catch (InjectionException e) { throw new InjectionException($"{target.GetType().Name}.{member.Name}: {e.Message}"); }
                if (member is PropertyInfo p) p.SetValue(target, v);
                else ((FieldInfo)member).SetValue(target, v);
            }
            foreach (var m in plan.postConstructs) m.Invoke(target, null);
            return target;
        }

        public void Uninject(object target)
        {
            if (target == null) return;
            foreach (var (member, type, _) in plans.GetOrAdd(target.GetType(), MakePlan).members)
            {
                var empty = type.IsValueType ? Activator.CreateInstance(type) : null;
                if (member is PropertyInfo p) p.SetValue(target, empty);
                else ((FieldInfo)member).SetValue(target, empty);
            }
            injected.Remove(target);
        }

        /// <summary>Makes an instance (through the constructor with the most parameters when there is no
        /// parameterless one; a component gets its own GameObject), reports it, then injects it unless
        /// that already happened (a view registering itself on Awake).</summary>
        internal object Instantiate(Type type, Action<object> made, IDictionary<Type, object> extras)
        {
            object obj;
            if (typeof(UnityEngine.Component).IsAssignableFrom(type))
                obj = new UnityEngine.GameObject(type.Name).AddComponent(type);
            else
            {
                if (type.IsAbstract || type.IsInterface) throw new InjectionException($"Cannot make an instance of {type}: bind it To a class or a value.");
                var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A parameterless constructor is taken even when it is private; failing that, the
                // public one with the most parameters is used. StrangeIoC looks only at public
                // constructors, takes one marked [Construct] first, and otherwise picks the one
                // with the fewest parameters.
                var ctor = ctors.FirstOrDefault(c => c.GetParameters().Length == 0)
                    ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                    ?? throw new InjectionException($"No usable constructor on {type}.");
                obj = ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType, null, extras)).ToArray());
            }
            made?.Invoke(obj);
            return WasInjected(obj) ? obj : Inject(obj, extras);
        }

        private object Resolve(Type type, object name, IDictionary<Type, object> extras)
        {
            if (name == null && extras != null && extras.TryGetValue(type, out var extra)) return extra;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(LazyInject<>))
                return Activator.CreateInstance(type, (Func<object>)(() => binder.GetInstance(type.GetGenericArguments()[0], name)));
            if (fallback != null && binder.GetBinding(type, name) == null) return fallback.GetInstance(type, name);
            return binder.GetInstance(type, name);
        }

        private static Plan MakePlan(Type type)
        {
            var plan = new Plan();
            var seen = new HashSet<string>();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain.AsEnumerable().Reverse())
            {
                foreach (var p in t.GetProperties(Members))
                    if (Attribute.GetCustomAttribute(p, typeof(InjectAttribute), true) is InjectAttribute a && seen.Add(p.Name))
                        plan.members.Add((p, p.PropertyType, a.name));
                foreach (var f in t.GetFields(Members))
                    if (f.GetCustomAttribute<InjectAttribute>() is InjectAttribute a) plan.members.Add((f, f.FieldType, a.name));
            }
            var methods = new HashSet<MethodInfo>();
            foreach (var t in chain)
                foreach (var m in t.GetMethods(Members))
                    if (Attribute.IsDefined(m, typeof(PostConstructAttribute), true) && methods.Add(m.GetBaseDefinition()))
                        plan.postConstructs.Add(m.GetBaseDefinition());
            return plan;
        }
    }

    /// <summary>An injected member resolved from the binder only when Value is first read.</summary>
    public class LazyInject<T>
    {
        private readonly Func<object> resolve;
        private T value;
        private bool resolved;

        public LazyInject(Func<object> resolve) { this.resolve = resolve; }

        public T Value
        {
            get
            {
                if (!resolved) { value = (T)resolve(); resolved = true; }
                return value;
            }
        }
    }
}

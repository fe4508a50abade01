// Stand-in for StrangeIoC (strange.extensions.signal): signals with zero to four typed arguments.
// Listeners run in the order added; a listener is held once (so TryAddListener is AddListener); AddOnce
// listeners are dropped before they run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace strange.extensions.signal.api
{
    /// <summary>What the command binder needs of any signal: its argument types and an untyped listener.</summary>
    public interface IBaseSignal
    {
        List<Type> GetTypes();
        void AddSignalListener(Action<IBaseSignal, object[]> listener);
        void RemoveSignalListener(Action<IBaseSignal, object[]> listener);
    }
}

namespace strange.extensions.signal.impl
{
    using strange.extensions.signal.api;

    public abstract class BaseSignal : IBaseSignal
    {
        private sealed class Entry { public Delegate listener; public bool once; }
        private readonly List<Entry> entries = new List<Entry>();

        public List<Type> GetTypes()
        {
            for (var t = GetType(); t != null; t = t.BaseType)
                if (t.IsGenericType && t.Namespace == typeof(BaseSignal).Namespace) return t.GetGenericArguments().ToList();
            return new List<Type>();
        }

        public void AddSignalListener(Action<IBaseSignal, object[]> listener) => Add(listener, false);
        public void RemoveSignalListener(Action<IBaseSignal, object[]> listener) => Remove(listener);

        protected void Add(Delegate listener, bool once)
        {
            if (listener == null) return;
            // Adding a listener that is already held as AddOnce turns it into a lasting one.
            // StrangeIoC keeps AddOnce and AddListener callbacks in separate lists, so there a
            // callback added both ways runs twice on the next dispatch.
            var e = entries.FirstOrDefault(x => Equals(x.listener, listener));
            if (e == null) entries.Add(new Entry { listener = listener, once = once });
            else e.once &= once;
        }

        protected void Remove(Delegate listener) => entries.RemoveAll(x => Equals(x.listener, listener));

        /// <summary>Calls every listener present when the dispatch starts and still present when its turn comes.</summary>
        protected void Invoke(Action<Delegate> typed, params object[] args)
        {
            foreach (var e in entries.ToArray())
            {
                if (!entries.Contains(e)) continue;
                if (e.once) entries.Remove(e);
                if (e.listener is Action<IBaseSignal, object[]> untyped) untyped(this, args);
                else typed(e.listener);
            }
        }
    }

    public class Signal : BaseSignal
    {
        public void AddListener(Action listener) => Add(listener, false);
        public void AddOnce(Action listener) => Add(listener, true);
        public void RemoveListener(Action listener) => Remove(listener);
        public void Dispatch() => Invoke(d => ((Action)d)());
    }

    public class Signal<T> : BaseSignal
    {
        public void AddListener(Action<T> listener) => Add(listener, false);
        public void AddOnce(Action<T> listener) => Add(listener, true);
        public void TryAddListener(Action<T> listener) => Add(listener, false);
        public void RemoveListener(Action<T> listener) => Remove(listener);
        public void Dispatch(T a) => Invoke(d => ((Action<T>)d)(a), a);
    }

    public class Signal<T, U> : BaseSignal
    {
        public void AddListener(Action<T, U> listener) => Add(listener, false);
        public void RemoveListener(Action<T, U> listener) => Remove(listener);
        public void Dispatch(T a, U b) => Invoke(d => ((Action<T, U>)d)(a, b), a, b);
    }

    public class Signal<T, U, V> : BaseSignal
    {
        public void AddListener(Action<T, U, V> listener) => Add(listener, false);
        public void RemoveListener(Action<T, U, V> listener) => Remove(listener);
        public void Dispatch(T a, U b, V c) => Invoke(d => ((Action<T, U, V>)d)(a, b, c), a, b, c);
    }

    public class Signal<T, U, V, W> : BaseSignal
    {
        public void AddListener(Action<T, U, V, W> listener) => Add(listener, false);
        public void RemoveListener(Action<T, U, V, W> listener) => Remove(listener);
        public void Dispatch(T a, U b, V c, W d) => Invoke(x => ((Action<T, U, V, W>)x)(a, b, c, d), a, b, c, d);
    }
}

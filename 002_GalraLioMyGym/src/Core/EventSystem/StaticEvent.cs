using System;
using System.Runtime.ExceptionServices;
using System.Reflection;

namespace GalraLio.MyGym.Core.EventSystem
{
    /// <summary>
    /// Handlers of one StaticEvent: "Event += handler" and "Event -= handler" add and remove a
    /// handler (the event type is a type parameter, which a C# event cannot have).
    /// </summary>
    public sealed class StaticEventHandlers<TDelegate> where TDelegate : Delegate
    {
        private TDelegate handlers;

        public static StaticEventHandlers<TDelegate> operator +(StaticEventHandlers<TDelegate> list, TDelegate handler)
        {
            list.handlers = (TDelegate)Delegate.Combine(list.handlers, handler);
            return list;
        }

        public static StaticEventHandlers<TDelegate> operator -(StaticEventHandlers<TDelegate> list, TDelegate handler)
        {
            list.handlers = (TDelegate)Delegate.Remove(list.handlers, handler);
            return list;
        }

        /// <summary>
        /// Calls the handlers subscribed at the moment of the call, in subscription order; a
        /// handler added or removed meanwhile takes effect from the next Send. A handler's
        /// exception stops the call and reaches the sender unwrapped.
        /// </summary>
        internal void Invoke(params object[] args)
        {
            var current = handlers;
            if (current == null) return;
            foreach (var handler in current.GetInvocationList())
            {
                try
                {
                    handler.DynamicInvoke(args);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    /// <summary>
    /// A game-wide event keyed by its delegate type: every class deriving from
    /// StaticEvent&lt;TDelegate, ...&gt; with the same arguments shares one handler list, so
    /// Event and Send may be reached through the derived class or through StaticEvent itself.
    /// </summary>
    public class StaticEvent<TDelegate> where TDelegate : Delegate
    {
        private static readonly StaticEventHandlers<TDelegate> handlers = new StaticEventHandlers<TDelegate>();

        public static StaticEventHandlers<TDelegate> Event
        {
            get => handlers;
            set { }
        }

        public static void Send() => handlers.Invoke(new object[0]);
    }

    public class StaticEvent<TDelegate, T1> where TDelegate : Delegate
    {
        private static readonly StaticEventHandlers<TDelegate> handlers = new StaticEventHandlers<TDelegate>();

        public static StaticEventHandlers<TDelegate> Event
        {
            get => handlers;
            set { }
        }

        public static void Send(T1 arg1) => handlers.Invoke(arg1);
    }

    public class StaticEvent<TDelegate, T1, T2> where TDelegate : Delegate
    {
        private static readonly StaticEventHandlers<TDelegate> handlers = new StaticEventHandlers<TDelegate>();

        public static StaticEventHandlers<TDelegate> Event
        {
            get => handlers;
            set { }
        }

        public static void Send(T1 arg1, T2 arg2) => handlers.Invoke(arg1, arg2);
    }

    public class StaticEvent<TDelegate, T1, T2, T3> where TDelegate : Delegate
    {
        private static readonly StaticEventHandlers<TDelegate> handlers = new StaticEventHandlers<TDelegate>();

        public static StaticEventHandlers<TDelegate> Event
        {
            get => handlers;
            set { }
        }

        public static void Send(T1 arg1, T2 arg2, T3 arg3) => handlers.Invoke(arg1, arg2, arg3);
    }

    public class StaticEvent<TDelegate, T1, T2, T3, T4> where TDelegate : Delegate
    {
        private static readonly StaticEventHandlers<TDelegate> handlers = new StaticEventHandlers<TDelegate>();

        public static StaticEventHandlers<TDelegate> Event
        {
            get => handlers;
            set { }
        }

        public static void Send(T1 arg1, T2 arg2, T3 arg3, T4 arg4) => handlers.Invoke(arg1, arg2, arg3, arg4);
    }

    public class StaticEvent<TDelegate, T1, T2, T3, T4, T5> where TDelegate : Delegate
    {
        private static readonly StaticEventHandlers<TDelegate> handlers = new StaticEventHandlers<TDelegate>();

        public static StaticEventHandlers<TDelegate> Event
        {
            get => handlers;
            set { }
        }

        public static void Send(T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5) => handlers.Invoke(arg1, arg2, arg3, arg4, arg5);
    }
}

// Stand-in for StrangeIoC (strange.extensions.mediation): views that register with their context
// (the ContextView above them, else the first context) to be injected, and mediators made for them.
using System;
using System.Collections.Generic;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using UnityEngine;

namespace strange.extensions.mediation.api
{
    public interface IView
    {
        bool registeredWithContext { get; set; }
    }

    public interface IMediator
    {
        void OnRegister();
        void OnRemove();
    }

    public interface IMediationBinding
    {
        IMediationBinding To<T>() where T : Component, IMediator;
    }

    public interface IMediationBinder
    {
        IMediationBinding Bind<T>() where T : IView;
        void Unbind<T>() where T : IView;
        /// <summary>Makes, injects (with the view under its own type) and registers the view's mediators.</summary>
        void Register(IView view);
        void Remove(IView view);
    }
}

namespace strange.extensions.mediation.impl
{
    public class View : MonoBehaviour, IView
    {
        private IContext registeredContext;

        public bool registeredWithContext { get; set; }

        protected virtual void Awake()
        {
            if (!registeredWithContext) bubbleToContext(false);
        }

        protected virtual void Start()
        {
            if (!registeredWithContext) bubbleToContext(true);
        }

        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        protected virtual void OnDestroy()
        {
            registeredContext?.RemoveView(this);
        }

        /// <summary>Registers with the nearest ContextView's context; without one, with the first context.
        /// Until Start (the last chance) a missing ContextView or context is waited for, as the view may
        /// yet be moved under one.</summary>
        protected void bubbleToContext(bool lastChance)
        {
            var holder = GetComponentInParent<ContextView>();
            var found = holder != null ? holder.context : null;
            if (found == null && !lastChance) return;
            found = found ?? Context.firstContext;
            if (found == null) return;
            registeredWithContext = true;
            registeredContext = found;
            found.AddView(this);
        }
    }

    public class Mediator : MonoBehaviour, IMediator
    {
        public virtual void OnRegister() { }
        public virtual void OnRemove() { }
    }

    public class MediationBinder : IMediationBinder
    {
        private sealed class Binding : IMediationBinding
        {
            public readonly List<Type> mediators = new List<Type>();
            public IMediationBinding To<T>() where T : Component, IMediator { mediators.Add(typeof(T)); return this; }
        }

        private readonly Dictionary<Type, Binding> bindings = new Dictionary<Type, Binding>();
        private readonly Dictionary<IView, List<IMediator>> live = new Dictionary<IView, List<IMediator>>();

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        public IMediationBinding Bind<T>() where T : IView
        {
            if (!bindings.TryGetValue(typeof(T), out var b)) bindings[typeof(T)] = b = new Binding();
            return b;
        }

        public void Unbind<T>() where T : IView => bindings.Remove(typeof(T));

        public void Register(IView view)
        {
            if (!(view is Component component) || live.ContainsKey(view)) return;
            var made = new List<IMediator>();
            var asView = new Dictionary<Type, object>();
            for (var t = view.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) asView[t] = view;
            for (var t = view.GetType(); t != null; t = t.BaseType)
            {
                if (!bindings.TryGetValue(t, out var binding)) continue;
                foreach (var type in binding.mediators)
                {
                    var mediator = (IMediator)component.gameObject.AddComponent(type);
                    ((Injector)injectionBinder.injector).Inject(mediator, asView);
                    made.Add(mediator);
                    mediator.OnRegister();
                }
            }
            live[view] = made;
        }

        public void Remove(IView view)
        {
            if (!live.TryGetValue(view, out var made)) return;
            live.Remove(view);
            foreach (var mediator in made)
            {
                mediator.OnRemove();
                if (mediator is UnityEngine.Object o && o) UnityEngine.Object.Destroy(o);
            }
        }
    }
}

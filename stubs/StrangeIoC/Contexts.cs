// Stand-in for StrangeIoC (strange.extensions.context): contexts that own an injection binder, a
// command binder and an implicit binder. The first context made is the shared one:
// later contexts also see the bindings marked CrossContext, in whichever context they were made.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.implicitBind.api;
using strange.extensions.implicitBind.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace strange.extensions.context.api
{
    /// <summary>MANUAL_MAPPING: the context maps its bindings and launches on Start, not in its constructor.</summary>
    public enum ContextStartupFlags { MANUAL_MAPPING }

    public interface IContext
    {
        object contextView { get; }
        IContext Start();
        /// <summary>Injects the view; before Start it waits until the bindings exist.</summary>
        void AddView(object view);
        void RemoveView(object view);
        /// <summary>The context's view is gone: its command bindings stop listening.</summary>
        void OnRemove();
    }
}

namespace strange.extensions.context.impl
{
    public class ContextView : MonoBehaviour
    {
        public IContext context { get; set; }

        protected virtual void OnDestroy()
        {
            context?.OnRemove();
        }
    }

    public class Context : IContext
    {
        /// <summary>The first context made (while it lives); it holds the cross-context bindings.</summary>
        public static IContext firstContext;

        public Context(object view, ContextStartupFlags flags)
        {
            if (firstContext == null || (firstContext.contextView is UnityEngine.Object o && !o)) firstContext = this;
            contextView = view;
            addCoreComponents();
        }

        public object contextView { get; set; }

        public virtual IContext Start()
        {
            instantiateCoreComponents();
            mapBindings();
            postBindings();
            Launch();
            return this;
        }

        public virtual void Launch() { }
        protected virtual void addCoreComponents() { }
        protected virtual void instantiateCoreComponents() { }
        protected virtual void mapBindings() { }
        protected virtual void postBindings() { }
        public virtual void AddView(object view) { }
        public virtual void RemoveView(object view) { }

        public virtual void OnRemove()
        {
            if (firstContext == this) firstContext = null;
        }
    }

    public class CrossContext : Context
    {
        public CrossContext(object view, ContextStartupFlags flags) : base(view, flags) { }

        public IInjectionBinder injectionBinder { get; set; }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            var binder = new InjectionBinder();
            if (firstContext != this && firstContext is CrossContext first) binder.CrossContextBinder = first.injectionBinder as InjectionBinder;
            injectionBinder = binder;
            injectionBinder.Bind<IInjectionBinder>().ToValue(injectionBinder);
        }

        public override void OnRemove()
        {
            (injectionBinder as InjectionBinder)?.ReleaseCrossContextBindings();
            base.OnRemove();
        }
    }

    public class MVCSContext : CrossContext
    {
        private readonly List<object> pendingViews = new List<object>();
        private bool bound;

        public MVCSContext(object view, ContextStartupFlags flags) : base(view, flags) { }

        public ICommandBinder commandBinder => injectionBinder.GetInstance<ICommandBinder>();
        public IImplicitBinder implicitBinder => injectionBinder.GetInstance<IImplicitBinder>();

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            injectionBinder.Bind<IContext>().ToValue(this);
            injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>().ToSingleton();
            injectionBinder.Bind<IImplicitBinder>().To<ImplicitBinder>().ToSingleton();
        }

        /// <summary>Injects the context view, then the views that registered before the bindings existed.</summary>
        protected override void postBindings()
        {
            base.postBindings();
            if (contextView != null) injectionBinder.injector.Inject(contextView, false);
            bound = true;
            foreach (var view in pendingViews.ToArray()) AddView(view);
            pendingViews.Clear();
        }

        public override void AddView(object view)
        {
            if (!bound) { pendingViews.Add(view); return; }
            injectionBinder.injector.Inject(view, false);
        }

        public override void RemoveView(object view) => pendingViews.Remove(view);

        public override void OnRemove()
        {
            if (bound) commandBinder.UnbindAll();
            base.OnRemove();
        }
    }
}

// Stand-in for StrangeIoC (strange.extensions.mediation): views that register with their context
// (the ContextView above them, else the first context) to be injected.
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.mediation.api;
using UnityEngine;

namespace strange.extensions.mediation.api
{
    public interface IView { }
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
}

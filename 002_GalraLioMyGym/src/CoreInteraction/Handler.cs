/*
 * Fluent event handlers for InteractionHub: Handle creates one, then When, With and WithPriority
 * configure it. Process runs the callback only for events of type TEvent whose predicates all
 * hold, and its boolean result tells the hub whether to go on. WhenSelected replaces the handler
 * in the hub with a SelectableHandler that also requires a given object to be selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.implicitBind.api;

namespace GalraLio.MyGym.CoreInteraction{
    public class Handler<TEvent> : IHandler
    {
        private InteractionHub interactionHub;
        private Func<TEvent, bool> interactionHandler;
        public ISelector Selector { get; set; }

        private List<Func<bool>> Predicates = new List<Func<bool>>();
        
        /// <summary>
        /// Higher runs first in the hub.
        /// </summary>
        public int Priority { get; private set; } = 10;

        public Handler(InteractionHub interactionHub)
        {
            this.interactionHub = interactionHub;
        }

        public Handler<TEvent> When(Func<bool> predicate)
        {
            Predicates.Add(predicate);
            return this;
        }

        public Handler<TEvent> With(Func<TEvent, bool> interactionHandler)
        {
            this.interactionHandler = interactionHandler;
            return this;
        }
        
        public Handler<TEvent> WithPriority(int priority)
        {
            Priority = priority;
            return this;
        }

        /// <summary>
        /// Predicates and priority are copied here, so configure them before calling this.
        /// </summary>
        public SelectableHandler<TEvent,TSelected> WhenSelected<TSelected>(TSelected viewPerson) where TSelected : ISelectable
        {
            var selectableHandler = new SelectableHandler<TEvent,TSelected>(interactionHub, this, viewPerson);
            
            // If the hub has not applied this handler yet, removal just cancels its queued
            // addition.
            interactionHub.RemoveHandler(this);
            interactionHub.AddHandler(selectableHandler);
            return selectableHandler;
        }


        public virtual bool Process(IInteractionEvent e)
        {
            // Mismatched events or a false predicate return true so the hub moves on; with no
            // predicates All is true.
            if(e is TEvent rightEvent && Predicates.All(func => func.Invoke()))
            {
                return CallHandler(rightEvent);
            }
            return true;
        }

        /// <summary>
        /// With must have been called first; false from the callback stops the hub's loop.
        /// </summary>
        protected virtual bool CallHandler(TEvent rightEvent)
        {
            return interactionHandler.Invoke(rightEvent);
        }

        public class SelectableHandler<T1,TSelected> : Handler<T1> where TSelected : ISelectable
        {
            public ISelector Selector { get; set; }
            
            private Func<T1, TSelected,bool> interactionHandler;

            private TSelected shouldBeSelected { get; set; }
            
            public SelectableHandler(InteractionHub hub,Handler<T1> handler, TSelected viewPerson) 
                : base(hub)
            {
                interactionHub = handler.interactionHub;
                Selector = handler.Selector;
                shouldBeSelected = viewPerson;
                Priority = handler.Priority;
                Predicates.AddRange(handler.Predicates);
                // Evaluated at each event through this class's own Selector, copied from the
                // original handler.
                Predicates.Add(() => Selector.IsSelected(shouldBeSelected));
            }

            /// <summary>
            /// Returns IHandler, so this ends a fluent chain.
            /// </summary>
            public IHandler With(Func<T1, TSelected,bool> interactionHandler)
            {
                this.interactionHandler = interactionHandler;
                return this;
            }
            
            protected override bool CallHandler(T1 rightEvent)
            {
                return interactionHandler.Invoke(rightEvent,shouldBeSelected);
            }
        }
    }
}

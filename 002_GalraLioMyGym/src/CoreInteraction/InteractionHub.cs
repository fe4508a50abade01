/*
 * Central dispatcher for interaction events. A typed event goes first to the first registered
 * chain for its view type, then to the loose handlers; an untyped event reaches the handlers only.
 * Handle, AddHandler and RemoveHandler queue changes that take effect when the next event arrives,
 * so handlers can register or remove themselves during processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.CoreInteraction{
    public class InteractionHub:IInteractionHubReceiver
    {
        private List<IInteractionChain> interactionChains = new List<IInteractionChain>();

        private List<IHandler> handlers = new List<IHandler>();
        private List<IHandler> addedHandlers = new List<IHandler>();
        private List<IHandler> removedHandlers = new List<IHandler>();
        
        public ISelector Selector { get; set; }
        
        public void ReceiveEvent<TView>(IInteractionEvent<TView> e)
        {
            ProcessWithChains(e);
            ProcessWithHandlers(e);
        }
        
        public void ReceiveEvent(IInteractionEvent e)
        {
            ProcessWithHandlers(e);
        }

        private void ProcessWithHandlers(IInteractionEvent e)
        {
            // Applies queued changes; Except also collapses duplicates. Example: handlers [A],
            // removed [A], added [B] gives [B].
            handlers = handlers.Except(removedHandlers).Concat(addedHandlers).ToList();
            addedHandlers = new List<IHandler>();
            removedHandlers = new List<IHandler>();
            
            // Stable sort: priority 20 runs before 10, equal priorities keep list order; false
            // from any handler skips all remaining ones.
            foreach(var handler in handlers.OrderByDescending(handler => handler.Priority))
            {
                if(handler.Process(e) == false)
                {
                    break;
                }
            }
        }

        private void ProcessWithChains<TView>(IInteractionEvent<TView> e)
        {
            interactionChains
                .OfType<InteractionChainFor<TView>>()
                .FirstOrDefault()
                ?.Process(e);
        }

        public void AddInteractionChain(IInteractionChain chain)
        {
            interactionChains.Add(chain);
        }

        public Handler<TEvent> Handle<TEvent>()
        {
            var eventHandler = new Handler<TEvent>(this);
            // Copied once; a later change to the hub's Selector does not reach handlers already
            // created.
            eventHandler.Selector = this.Selector;
            
            addedHandlers.Add(eventHandler);

            return eventHandler;
        }

        public void RemoveHandler(IHandler handler)
        {
            // A handler not yet applied is simply dropped from the queue.
            if(addedHandlers.Contains(handler))
            {
                addedHandlers.Remove(handler);
                return;
            }
            
            removedHandlers.Add(handler);
        }
        
        public void AddHandler(IHandler handler)
        {
            addedHandlers.Add(handler);
        }
    }
}

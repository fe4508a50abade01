/*
 * Ordered chain of interaction handlers for one view type: Process offers the event to each
 * handler in list order and stops at the first that returns false.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.CoreInteraction{
    public abstract class InteractionChainFor<TView> : IInteractionChain
    {
        /// <summary>
        /// Not assigned here; a subclass must fill it before Process or AddToTop is called.
        /// </summary>
        protected List<IInteractionHandler> Handlers;

        public void Process<T0>(IInteractionEvent<T0> interactionEvent)
        {
            foreach(IInteractionHandler chainHandler in Handlers)
            {
                bool goon = false;

                switch(chainHandler)
                {
                    // Handlers typed for the event's view get the event; all others run without
                    // it.
                    case IInteractionHandler<T0> typedHandler:
                        goon = typedHandler.Process(interactionEvent);
                        break;
                    default:
                        goon = chainHandler.Process();
                        break;
                }

                if(goon == false)
                {
                    break;
                }
            }
        }

        public void AddToTop(IInteractionHandler handler)
        {
            // Index 0 makes it run before every existing handler.
            Handlers.Insert(0,handler);
        }
    }
}

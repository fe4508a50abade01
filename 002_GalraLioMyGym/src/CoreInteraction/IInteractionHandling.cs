namespace GalraLio.MyGym.CoreInteraction{
    /// <summary>
    /// A loose handler in the InteractionHub: higher priority runs first, and Process returning
    /// false stops the handlers after it.
    /// </summary>
    public interface IHandler
    {
        int Priority { get; }

        bool Process(IInteractionEvent e);
    }

    /// <summary>
    /// The handler chain of one view type (see InteractionChainFor).
    /// </summary>
    public interface IInteractionChain
    {
    }

    /// <summary>
    /// A step of an interaction chain that does not look at the event; false ends the chain.
    /// </summary>
    public interface IInteractionHandler
    {
        bool Process();
    }

    /// <summary>
    /// A step of an interaction chain that receives events about views of type TView.
    /// </summary>
    public interface IInteractionHandler<TView> : IInteractionHandler
    {
        bool Process(IInteractionEvent<TView> interactionEvent);
    }

    /// <summary>
    /// Where input events are sent (the InteractionHub).
    /// </summary>
    public interface IInteractionHubReceiver
    {
        void ReceiveEvent<TView>(IInteractionEvent<TView> e);
        void ReceiveEvent(IInteractionEvent e);
    }
}

using UnityEngine.EventSystems;

namespace GalraLio.MyGym.CoreInteraction{
    /// <summary>
    /// An input event routed through the InteractionHub to its handlers.
    /// </summary>
    public interface IInteractionEvent
    {
    }

    /// <summary>
    /// An input event about a view of type TView; such events also go through the view type's
    /// interaction chain.
    /// </summary>
    public interface IInteractionEvent<TView> : IInteractionEvent
    {
        PointerEventData EventData { get; }
        TView View { get; }
    }
}

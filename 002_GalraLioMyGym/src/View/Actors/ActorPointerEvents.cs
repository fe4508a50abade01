using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// Pointer events of an actor, told with the actor's id.
    /// </summary>
    public class ActorPointerClickEvent<IDType> : UnityEvent<IDType, PointerEventData>
    {
    }

    public class ActorPointerDownEvent<IDType> : UnityEvent<IDType, PointerEventData>
    {
    }

    public class ActorPointerUpEvent<IDType> : UnityEvent<IDType, PointerEventData>
    {
    }
}

using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.EventHelpers
{
    /// <summary>
    /// A component that passes the pointer events it receives on to listeners elsewhere (a room
    /// listens to its floor, an expand cell to itself).
    /// </summary>
    public interface IPointerEventsRouter
    {
        GameObject gameObject { get; }

        event Action<PointerEventData> onPointerClick;
        event Action<PointerEventData> onPointerDown;
        event Action<PointerEventData> onPointerUp;
    }
}

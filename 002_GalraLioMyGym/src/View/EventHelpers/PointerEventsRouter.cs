using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.EventHelpers
{
    /// <summary>
    /// Put on a clickable object (such as a room floor) to hand its pointer events to listeners.
    /// </summary>
    public class PointerEventsRouter : MonoBehaviour, IPointerEventsRouter,
        IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public event Action<PointerEventData> onPointerClick;
        public event Action<PointerEventData> onPointerDown;
        public event Action<PointerEventData> onPointerUp;

        public void OnPointerClick(PointerEventData eventData) => onPointerClick?.Invoke(eventData);

        public void OnPointerDown(PointerEventData eventData) => onPointerDown?.Invoke(eventData);

        public void OnPointerUp(PointerEventData eventData) => onPointerUp?.Invoke(eventData);
    }
}

/*
 * Lets a UI item follow the pointer while it is dragged, and reports the start and end of the drag
 * through callbacks. The item in drag is tracked in a static field that all instances share.
 * Pointer down and up go through the same begin and end logic, so a press without movement also
 * starts and ends a drag.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.UI.Juice
{
    public class JuiceDragHandler :
    MonoBehaviour,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler,
    IPointerDownHandler,
    IPointerUpHandler
    {
        public static GameObject itemBeingDragged;
        public static int itemDraggedIndex;

        Vector3 startPosition;
        CanvasGroup canvasGroup;
        Camera cam;

        public Action OnDragBeginCallback;

        public Action OnDragEndCallback;

        [UsedImplicitly]
        void Start()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            cam = GUIRoot.instance.UICamera;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Only one item can be dragged at a time; any other handler's begin is ignored until
            // itemBeingDragged is cleared, which OnEndDrag does not do itself but
            // MakeJuiceView.OnDragEnd does.
            if (itemBeingDragged != null) return;
            itemBeingDragged = gameObject;
            startPosition = transform.position;
            // Turning off raycast blocking on the dragged item lets the pointer reach what lies
            // beneath it.
            canvasGroup.blocksRaycasts = false;
            OnDragBeginCallback?.Invoke();
        }


        public void OnDrag(PointerEventData eventData)
        {
            if (itemBeingDragged != gameObject) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, Input.mousePosition, cam, out var pos);
            transform.localPosition = pos;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (itemBeingDragged != gameObject) return;
            canvasGroup.blocksRaycasts = true;
            transform.position = startPosition;
            transform.localPosition = Vector3.zero;

            OnDragEndCallback?.Invoke();
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            OnBeginDrag(eventData);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            OnEndDrag(eventData);
        }
    }
}

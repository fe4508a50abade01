/*
 * Drags a separate object instead of itself: objectToDrag is shown when a drag starts, follows the
 * pointer while dragging and is hidden when the drag ends, with callbacks fired at start and end.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.UI.Juice
{
    public class JuiceOrderDragHandler :
        MonoBehaviour,
        IBeginDragHandler,
        IDragHandler,
        IEndDragHandler
    {
        public Action OnDragBeginCallback;

        public Action OnDragEndCallback;

        [HideInInspector]
        public GameObject objectToDrag;

        [UsedImplicitly]
        void Start()
        {
           
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // The callback runs before the null check, so it fires even when objectToDrag is
            // missing.
            OnDragBeginCallback?.Invoke();

            if (objectToDrag != null) {
                objectToDrag.SetActive(true);
            }
            else {
                Debug.LogError("objectToDrag == NULL");
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // The pointer is converted into this handler's parent rectangle using the overhead UI
            // camera, and that point becomes objectToDrag's local position.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, 
                eventData.position, 
                OverheadUICam.cam, 
                out var pos);

            if (objectToDrag != null) {
                objectToDrag.transform.localPosition = pos;
            }
            else {
                Debug.LogError("objectToDrag == NULL");
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            OnDragEndCallback?.Invoke();

            if (objectToDrag != null) {
                objectToDrag.SetActive(false);
            }
            else {
                Debug.LogError("objectToDrag == NULL");
            }
        }
    }
}

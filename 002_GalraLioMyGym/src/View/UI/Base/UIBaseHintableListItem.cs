/*
 * Turns a press held on a list item's image into hint events. Pointer down starts a 0.1 s timer,
 * and startHint fires only if no pointer up or exit arrives before it ends; a later release or
 * exit fires endHint. Awake wires the three pointer handlers through an EventTrigger.
 * waitCoroutine holds the single pending timer, so each new press or release cancels the previous
 * one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Base
{
    public class UIBaseHintableListItem : UIBaseViewListItem
    {
        private class HintEvent : UnityEvent<UIBaseViewListItem>
        {
        }

        public readonly UnityEvent<UIBaseViewListItem> startHint = new HintEvent();
        public readonly UnityEvent<UIBaseViewListItem> endHint   = new HintEvent();

        private IEnumerator waitCoroutine;
        
        
        private bool isCalledHandler;
        /// <summary>
        /// Setting this fires startHint for true and endHint for false before storing the value, so
        /// callers check the current value first to avoid repeated events.
        /// </summary>
        private bool isPressed
        {
            get { return isCalledHandler; }
            set
            {
                if (value)
                    startHint.Invoke(this);
                else
                    endHint.Invoke(this);
                isCalledHandler = value;
            }
        }

        protected void Awake()
        {
            base.Awake();
            // Prefers an Image on this object and falls back to the first one in its children; the
            // pointer events are then taken from whichever object owns that Image.
            var image   = GetComponent<Image>();
            if (image == null)
                image = GetComponentInChildren<Image>();
            var trigger = image.GetComponent<EventTrigger>();
            // Reuses an existing EventTrigger, so the entries are appended to it instead of a
            // second trigger being added.
            if (trigger == null)
                trigger = image.gameObject.AddComponent<EventTrigger>();

            trigger.triggers.Add(GenerateEntry(EventTriggerType.PointerDown, OnPointerDown));
            trigger.triggers.Add(GenerateEntry(EventTriggerType.PointerUp,   OnPointerUp));
            trigger.triggers.Add(GenerateEntry(EventTriggerType.PointerExit, OnPointerExit));
        }

        private static EventTrigger.Entry GenerateEntry(EventTriggerType triggerType,
                                                        UnityAction<BaseEventData> action)
        {
            var entry = new EventTrigger.Entry
            {
                eventID = triggerType
            };
            entry.callback.AddListener(action);

            return entry;
        }

        private void StopWaitCoroutine()
        {
            if (waitCoroutine == null)
                return;
            StopCoroutine(waitCoroutine);
            waitCoroutine = null;
        }

        private IEnumerator DelayedPressStart()
        {
            yield return new WaitForSeconds(0.1f);
            isPressed = true;
            // Cleared here so that a later StopWaitCoroutine does not try to stop a coroutine that
            // has already finished.
            waitCoroutine = null;
        }

        public void ClearHintCallbacks()
        {
            startHint.RemoveAllListeners();
            endHint.RemoveAllListeners();
        }

        private void OnPointerDown(BaseEventData arg0)
        {
            StopWaitCoroutine();
            waitCoroutine = DelayedPressStart();
            StartCoroutine(waitCoroutine);
        }

        private void OnPointerUp(BaseEventData arg0)
        {
            StopWaitCoroutine();

            // A release before the 0.1 s delay only cancels the timer, so a quick tap never
            // produces either hint event.
            if (isPressed)
                isPressed = false;
        }

        private void OnPointerExit(BaseEventData arg0)
        {
            StopWaitCoroutine();
            
            if (isPressed)
                isPressed = false;
        }
    }
}

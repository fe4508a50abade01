/*
 * Strange context view that also hosts coroutines and per-frame actions. ICoroutineProvider calls
 * are forwarded to the MonoBehaviour's own coroutine methods. Actions registered with
 * PerformOnUpdate or PerformOnLateUpdate run every frame from Update or LateUpdate until
 * StopAction removes them. DelayedInvoke runs an action after a delay, or on the next frame when
 * the delay is zero or less.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using strange.extensions.context.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange
{
    public class CoroutinerContextView : ContextView, ICoroutineProvider
    {
        private readonly List<Action> updateActions = new List<Action>();
        private readonly List<Action> lateUpdateActions = new List<Action>();

        Coroutine ICoroutineProvider.StartCoroutine(IEnumerator routine)
        {
            return this.StartCoroutine(routine);
        }

        void ICoroutineProvider.StopCoroutine(Coroutine routine)
        {
            this.StopCoroutine(routine);
        }

        void ICoroutineProvider.StopCoroutine(IEnumerator routine)
        {
            this.StopCoroutine(routine);
        }

        public void PerformOnUpdate(Action routine)
        {
            // Registering the same action twice makes it run twice per frame. StopAction removes
            // only one occurrence from each list.
            updateActions.Add(routine);
        }

        public void PerformOnLateUpdate(Action routine)
        {
            lateUpdateActions.Add(routine);
        }

        public void StopAction(Action action)
        {
            // Removed from both lists, so the caller need not know which phase the action was
            // registered for.
            updateActions.Remove(action);
            lateUpdateActions.Remove(action);
        }

        public void DelayedInvoke(Action action, float delay = 0)
        {
            this.StartCoroutine(DelayedInvokeCoroutine(action, delay));
        }

        [UsedImplicitly]
        public void Update()
        {
            // Registered actions must not add or stop actions while this loop runs, because
            // changing the list during foreach throws.
            foreach (var updateAction in updateActions)
            {
                updateAction();
            }
        }

        [UsedImplicitly]
        public void LateUpdate()
        {
            foreach (var lateUpdateAction in lateUpdateActions)
            {
                lateUpdateAction();
            }
        }

        private IEnumerator DelayedInvokeCoroutine(Action action, float delay)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            else
            {
                // A delay of 0 or less still waits one frame before invoking.
                yield return null;
            }

            action?.Invoke();
        }
    }
}

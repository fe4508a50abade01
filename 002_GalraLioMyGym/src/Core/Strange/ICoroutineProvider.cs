using System;
using System.Collections;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange
{
    /// <summary>
    /// Runs coroutines and per-frame actions for objects that are not MonoBehaviours
    /// (CoroutinerContextView implements it on the context roots).
    /// </summary>
    public interface ICoroutineProvider
    {
        Coroutine StartCoroutine(IEnumerator routine);

        void StopCoroutine(Coroutine routine);

        void StopCoroutine(IEnumerator routine);

        /// <summary>Calls the action every frame until StopAction.</summary>
        void PerformOnUpdate(Action routine);

        /// <summary>Calls the action every frame after the updates, until StopAction.</summary>
        void PerformOnLateUpdate(Action routine);

        void StopAction(Action action);

        /// <summary>Calls the action after delay seconds, and never within this call.</summary>
        void DelayedInvoke(Action action, float delay = 0);
    }
}

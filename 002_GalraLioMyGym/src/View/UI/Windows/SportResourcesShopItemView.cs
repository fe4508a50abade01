/*
 * MonoBehaviour that drives an Animator's skip-button states from property setters. Each setter
 * uses a coroutine to delay its Animator call until the Animator reports isInitialized. Nothing
 * happens while the object is inactive in the hierarchy, because coroutines cannot be started
 * there.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class SportResourcesShopItemView : MonoBehaviour
    {
        [SerializeField]
        protected Animator animator;

        private IEnumerator forceShowCoroutine;

        [UsedImplicitly]
        public bool ForceShowSkip
        {
            set
            {
                if (!gameObject.activeInHierarchy)
                    return;

                // Stopping the pending coroutine means only the most recent value reaches the
                // Animator.
                if (forceShowCoroutine != null)
                    StopCoroutine(forceShowCoroutine);

                forceShowCoroutine = WaitForAnimInited(animator, () =>
                {
                    animator.SetBool("forceShow", value);
                    // Clearing the field marks that no forceShow update is pending any more.
                    forceShowCoroutine = null;
                });

                StartCoroutine(forceShowCoroutine);
            }
        }

        [UsedImplicitly]
        public bool ShowSkip
        {
            set
            {
                // Only true fires the one-shot trigger; false is ignored.
                if (value)
                {
                    if (!gameObject.activeInHierarchy)
                        return;

                    StartCoroutine(WaitForAnimInited(animator, () => { animator.SetTrigger("animateShowing"); }));
                }
            }
        }

        /// <summary>
        /// Checks once per frame until the Animator is initialized, then runs the action a single
        /// time.
        /// </summary>
        private IEnumerator WaitForAnimInited(Animator anim, Action action)
        {
            while (!anim.isInitialized)
                yield return null;
            action();
        }
    }
}

/*
 * Base view for gift messages. Init stores the gift that subclasses read. Hide waits for the given
 * delay, shrinks the object to zero scale over 0.2 seconds, and then destroys it.
 */
using GalraLio.MyGym.Modules.Xmas.Logic;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.pool.api;

namespace GalraLio.MyGym.Modules.Xmas.UI.PopUps
{
    [RequireComponent(typeof(CanvasGroup))]
    public class GiftMessageView : strange.extensions.mediation.impl.View
    {
        protected Gift Gift;
        
        
        public void Hide(float delay)
        {
            // Destroy runs only in the tween's completion callback, so the object lives on until
            // the shrink ends.
            LeanTween.scale(gameObject, Vector3.zero, 0.2f).setDelay(delay).setEase(LeanTweenType.easeInBack).setOnComplete(() => Destroy(gameObject));
        }

        public void Init(Gift gift)
        {
            Gift = gift;
        }
    }
}

/*
 * Scrolls a ScrollRect toward its bottom on its own, driven by the write-only Scroll property:
 * true starts the coroutine after a 0.1 s tween-timer delay, and false stops it. The coroutine
 * waits three seconds, then lowers the normalized vertical position by 0.3 per second, so a list
 * starting at the top (1.0) reaches the bottom after about 3.3 seconds.
 */
using System.Collections;
using DG.Tweening;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Utils
{
    [RequireComponent(typeof(ScrollRect))]
    public class AutoScroller : MonoBehaviour
    {
        private IEnumerator creditsScroll;
        public bool Scroll { set {
            if (value)
            {
                // A finished run leaves creditsScroll set, so Scroll must be set false before
                // setting it true starts scrolling again.
                if (creditsScroll == null)
                {
                    creditsScroll = AutoScrollCreditsCoroutine();
                    DOVirtual.DelayedCall(0.1f, () => StartCoroutine(creditsScroll));
                }
            }
            if(!value)
                if (creditsScroll != null)
                {
                    StopCoroutine(creditsScroll);
                    creditsScroll = null;
                }
        }}
		
        IEnumerator AutoScrollCreditsCoroutine()
        {
            yield return new WaitForSeconds(3.0f);
            ScrollRect scroll = GetComponent<ScrollRect>();
            float pos = scroll.verticalNormalizedPosition;
            while(pos > 0)
            {
                pos -=  Time.deltaTime * (0.3f);
                scroll.verticalNormalizedPosition = pos;
                yield return new WaitForEndOfFrame();
            }
			
        }
    }
}

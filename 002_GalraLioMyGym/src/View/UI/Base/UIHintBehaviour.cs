using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.UI.Base
{
    /// <summary>
    /// Shows the tooltip with title and desc while the pointer is held on this element, after
    /// delay seconds; releasing or leaving hides it. The tooltip sits at customTransform when set,
    /// else at this element.
    /// </summary>
    public class UIHintBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public string title;
        public string desc;
        public float delay = 0.1f;
        public RectTransform customTransform;

        private IEnumerator showJob;

        /// <summary>The tooltip this hint shows.</summary>
        public TooltipView view => TooltipView.instance;

        public void OnPointerDown(PointerEventData eventData)
        {
            StopShowJob();
            showJob = ShowAfterDelay();
            StartCoroutine(showJob);
        }

        public void OnPointerUp(PointerEventData eventData) => HideHint();

        public void OnPointerExit(PointerEventData eventData) => HideHint();

        private IEnumerator ShowAfterDelay()
        {
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            showJob = null;
            if (view == null)
                yield break;
            view.gameObject.SetActive(true);
            view.title = title;
            view.description = desc;
            view.Show(customTransform != null ? customTransform : transform as RectTransform);
        }

        private void HideHint()
        {
            // A hint still waiting for its delay is cancelled; a shown one is hidden.
            if (StopShowJob())
                return;
            if (view != null)
                view.Hide();
        }

        private bool StopShowJob()
        {
            if (showJob == null)
                return false;
            StopCoroutine(showJob);
            showJob = null;
            return true;
        }

        private void OnDisable() => StopShowJob();
    }
}

/*
 * Plays the purchase reveal. The ribbon animates first, and after 0.7 seconds the hidden item is
 * shown and the item, glow and bottom line animations start together. AnimationView exposes the
 * component itself as a bindable property.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public sealed class InAppSuccessfulWindowAnimationView : MonoBehaviour
    {
        private const float AnimationTime = .7f;

        [SerializeField] private Animator _backgroundAnimator;
        [SerializeField] private Animator _bottomAnimator;
        [SerializeField] private Animator _ribbonAnimator;
        [SerializeField] private Animator _itemAnimator;

        [Binding]
        public InAppSuccessfulWindowAnimationView AnimationView => this;

        public void StartAnimation()
        {
            // StartCoroutine needs this GameObject to be active. WaitForSeconds counts scaled
            // time, so a time scale of 0 keeps the item hidden.
            StartCoroutine(ShowAnimation());
        }

        private IEnumerator ShowAnimation()
        {
            _itemAnimator.gameObject.SetActive(false);
            _ribbonAnimator.SetTrigger("ShowRibbon");
            yield return new WaitForSeconds(AnimationTime);
            _itemAnimator.gameObject.SetActive(true);
            _itemAnimator.SetTrigger("ShowItem");
            _backgroundAnimator.SetTrigger("ShowGlow");
            _bottomAnimator.SetTrigger("ShowLine");
        }
    }
}

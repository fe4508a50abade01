/*
 * Fades the attached CanvasGroup out or in when IsHidden is set, and can deactivate the object
 * after a fade-out.
 */
using JetBrains.Annotations;
using UnityEngine;
using DG.Tweening;

namespace GalraLio.MyGym.View.UI.Utils
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupHider : MonoBehaviour {

        #region Editor assigned

        [SerializeField] [EditorAssigned] bool inverted;
        [SerializeField] [EditorAssigned] private float duration = 0.2f;
        [SerializeField] [EditorAssigned] private bool deactivate;

        #endregion

        public bool IsHidden
        {
            get { return isHidden; }
            set
            {
                // isHidden stores whether alpha is heading to zero, not the value passed; with
                // inverted set, IsHidden = true fades in.
                var setAlpha = inverted ? !value : value;

                if (isHidden == setAlpha)
                    return;

                // A running fade is killed first so that two tweens never drive alpha at once.
                if (tween != null && !tween.IsComplete())
                    tween.Kill();

                var cg = GetComponent<CanvasGroup>();
                tween = DOTween.To(() => cg.alpha, (val) => cg.alpha = val, setAlpha ? 0f : 1f, duration);

                if (deactivate) {
                    if (setAlpha)
                        tween.OnComplete(() => { gameObject.SetActive(false); });
                    else
                        gameObject.SetActive(true);
                }

                isHidden = setAlpha;
            }
        }

        private bool isHidden;
        
        private Tweener tween;

        #region Unity

        [UsedImplicitly]
        public void Awake()
        {
            // Starts as faded out when not inverted, so a first IsHidden = true does nothing.
            isHidden = !inverted;
        }

        #endregion
    }
}

/*
 * A pulsing selection highlight. Awake starts an endless DOTween yoyo that scales root between its
 * current scale and scaleCoef times that scale, then hides the root. IsVisible toggles the root's
 * active flag. Example: localScale 1 with scaleCoef 1.15 pulses between 1 and 1.15, taking 0.75
 * seconds each way.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.Selections
{
    public class SelectionBorder : MonoBehaviour
    {
        public bool IsVisible
        {
            get { return root.gameObject.activeSelf; }
            set { root.gameObject.SetActive(value); }
        }

        [SerializeField, EditorAssigned]
        private Ease ease = Ease.InOutSine;

        [SerializeField, EditorAssigned]
        private float scaleCoef = 1.15f;

        [SerializeField, EditorAssigned]
        private float duration = 0.75f;

        [SerializeField, EditorAssigned]
        private Transform root;

        private void Awake()
        {
            root.DOScale(root.transform.localScale * scaleCoef, duration)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(ease);

            IsVisible = false;
        }
    }
}

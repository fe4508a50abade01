/*
 * Pops the object in from zero scale when it starts, after a delay taken from the randomDelay
 * range, and can then pulse it without end.
 */
using DG.Tweening;
using InspectorHelpers;
using JetBrains.Annotations;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Utils
{
    public class BumpOnStart : MonoBehaviour {

        #region Editor assigned

        [SerializeField] [EditorAssigned] protected float time = 0.3f;

        [SerializeField] [EditorAssigned] protected float scaleValue = 1.1f;
        [SerializeField] [EditorAssigned] protected float scaleTime = 0.7f;

        [MinMaxSlider(0, 1)]
        [SerializeField] [EditorAssigned] protected Vector2 randomDelay;

        [SerializeField] [EditorAssigned] protected bool continueScaling;

        #endregion

        #region Unity

        void Start()
        {
            // From() makes the tween start at zero scale and end at the object's current scale.
            var delay = transform.DOScale(Vector3.zero, time).From().SetEase(Ease.OutBack).SetDelay(randomDelay.FromRange());
            // The pulse yoyos endlessly between the scale reached at completion and a uniform
            // scale of scaleValue.
            if(continueScaling)
                delay.OnComplete(() => 
                    transform.DOScale(Vector3.one * scaleValue, scaleTime).SetLoops(-1, LoopType.Yoyo));
        }

        #endregion
    }
}

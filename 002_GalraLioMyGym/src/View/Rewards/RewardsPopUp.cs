/*
 * Shows a floating popup that lists rewards, each as an icon and an amount text. It then drifts
 * upward, fades out and shrinks its entries. Init fills the entries, and Hide starts the exit
 * tweens and reports their end through a callback.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.View.Rewards
{
    [RequireComponent(typeof(CanvasGroup))]
    public class RewardsPopUp: MonoBehaviour
    {
        [SerializeField, EditorAssigned, Range(.1f, 5)]
        protected float                 time = 1;
        [SerializeField, EditorAssigned, Range(0, .3f)]
        protected float                 scaleDownTime = .2f;
        [SerializeField, EditorAssigned, HeaderAttribute("Animation")]
        protected AnimationCurve        moveCurve;
        [SerializeField, EditorAssigned]
        protected AnimationCurve        alphaCurve;
        [SerializeField, EditorAssigned]
        protected float                 offset = 10;
        
        [SerializeField, EditorAssigned]
        protected GameObject            element;
        
        private readonly List<GameObject> elements = new List<GameObject>();

        public void Init(List<KeyValuePair<Reward, RewardVisualOptions>> rewards)
        {
            // The position is kept so it can be restored when the popup reappears after a
            // 0.05-second delay.
            var pos                             = transform.position;
            
            // Needs at least one reward: an empty list makes the indexer throw. The first reward
            // reuses the serialized element itself, and each further one gets a clone parented to
            // this transform.
            var reward              = rewards[0];
            AddReward(element, reward.Key, reward.Value);
            
            for (var i = 1; i < rewards.Count; i++)
                AddReward(Object.Instantiate(element, transform), rewards[i].Key, rewards[i].Value);

            gameObject.SetActive(false);
            DG.Tweening.DOVirtual.DelayedCall(.05f, () =>
            {
                transform.position              = pos;
                gameObject.SetActive(true);
            });
        }
        private GameObject AddReward(GameObject go, Reward reward, RewardVisualOptions visuals)
        {
            // Takes the first Image and the first Text found under the entry.
            var image                       = go.GetComponentInChildren<Image>();
            var text                        = go.GetComponentInChildren<Text>();

            image.sprite                    = visuals.Icon;
            text.text                       = visuals.AmountText;
            
            elements.Add(go);

            return go;
        }

        public void Hide(Action onComplete)
        {
            // The upward move carries onComplete, so the callback runs after time seconds.
            LeanTween
                .moveLocalY(gameObject, GetComponent<RectTransform>().localPosition.y + offset, time)
                .setOnComplete(onComplete)
                .setEase(LeanTweenType.easeOutQuad);
            LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 0, time).setEase(alphaCurve);

            foreach (var element in elements)
                LeanTween.scale(element, Vector3.zero, scaleDownTime).setDelay(time - scaleDownTime);
        }
    }
}

/*
 * A reward goal that stays out of sight until a reward animation targets it. It then slides its
 * parent object in from the left and keeps it shown while rewards arrive. Afterwards it slides the
 * parent back out and deactivates it. OnAnimationStart opens it and starts a coroutine that waits
 * until hideTime, and later calls to OnAnimationStart and Punch push hideTime back.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
    public class HiddenRewardGoal: RewardGoal
    {
        [SerializeField, EditorAssigned]
        protected GameObject            parentObject;
        
        [SerializeField, EditorAssigned, Range(.05f, 1)]
        protected float                 showTime        = .1f;
        [SerializeField, EditorAssigned]
        protected float                 leftOffset      = 150;
        
        
        private float                   hideTime;
        private float                   showTimeAfterPunchSeconds = .7f;
        private float                   minimumShowTime = 2;
        
        public override bool IsHidden => true;
        public override void OnAnimationStart()
        {
            base.OnAnimationStart();
            
            // If the goal is already shown, the deadline is extended by minimumShowTime but capped
            // at 3 seconds from now, and no second hide coroutine starts. With hideTime 1.5 s
            // ahead, min(now + 3, now + 3.5) gives now + 3.
            if (parentObject.activeSelf)
            {
                hideTime            = Math.Min(Time.time + 3, hideTime + minimumShowTime);
                return;
            }
            
            hideTime = Time.time + minimumShowTime;
            
            GoalPosition            = transform.position;

            var pos                 = parentObject.transform.localPosition;
            // Starts leftOffset units to the left and tweens back to the stored position.
            parentObject.transform.localPosition    = pos - Vector3.right * leftOffset;
            LeanTween.moveLocal(parentObject, pos, showTime);
            
            parentObject.SetActive(true);
            StartCoroutine(DelayedHideCoroutine());
        }
        public override void Init()
        {
            // Starts hidden; VisualRewarderView calls Init on every goal in its Start.
            parentObject.SetActive(false);
        }
        private IEnumerator DelayedHideCoroutine()
        {
            // Polls every frame, so a hideTime pushed later while waiting delays the hide.
            while (Time.time <= hideTime)
            {
                yield return null;
            }

            if (!parentObject)
            {
                yield break;
            }
            
            var pos = parentObject.transform.localPosition;
            LeanTween.moveLocal(parentObject, pos - Vector3.right * leftOffset, showTime)
                .setOnComplete(() =>
                {
                    if (!parentObject)
                        return;
                    
                    // Restores the shown position before deactivating, so the next show slides in
                    // to the right place.
                    parentObject.transform.localPosition    = pos;
                    parentObject.SetActive(false);
                });
        }
        public override void Punch()
        {
            base.Punch();
            // Keeps the goal visible for at least showTimeAfterPunchSeconds after each arriving
            // item.
            hideTime                    = Math.Max(Time.time + showTimeAfterPunchSeconds, hideTime);
        }
    }
}

/*
 * Marks a UI spot that rewards of one RewardType fly into, optionally limited to certain
 * currencies. It scales itself briefly when an item arrives. At the end of each reward animation
 * it notifies the handlers that subscribed when that animation started.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
    public class RewardGoal: MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        protected RewardType            type;
        
        [SerializeField, EditorAssigned, Tooltip("Used only for Currency type of reward")]
        protected CurrencyType[]        currencyTypes;
        
        [SerializeField, EditorAssigned, Range(.05f, 1)]
        protected float                 time = 1;
        
        [SerializeField, EditorAssigned]
        protected AnimationCurve        scaleCurve;
        [SerializeField, EditorAssigned, Range(1, 2)]
        protected float                 scale;
        
        public virtual bool IsHidden => false;
        public Vector3 GoalPosition { get; protected set; }
        
        public event Action<RewardOptions> OnAnimationCompleted;

        public bool CanAccept(Reward reward)
        {
            if (reward.Type != type)
                return false;

            // A currency reward also needs its currency listed in currencyTypes; other rewards
            // pass on type alone.
            if (reward is CurrencyReward currencyReward && !currencyTypes.Contains(currencyReward.CurrencyType))
                return false;

            return true;
        }

        public virtual void Punch()
        {
            // Skips while any LeanTween tween runs on this object, so rapid hits do not stack
            // scale tweens.
            if (LeanTween.isTweening(gameObject))
                return;
            
            LeanTween.scale(gameObject, Vector3.one * scale, time).setEase(scaleCurve);
        }

        public virtual void OnAnimationStart()
        {
            GoalPosition        = transform.position;
            // Drops all earlier subscribers, so only handlers added after this call receive the
            // next FinishAnimation.
            OnAnimationCompleted= null;
        }
        public void FinishAnimation(RewardOptions rewardOptions)
        {
            OnAnimationCompleted?.Invoke(rewardOptions);
        }
        public virtual void Init() {}
    }
}

/*
 * Moves one reward icon from its spawn point to a RewardGoal along a curved spline while fading it
 * in, then punches the goal and destroys itself. Init must supply the goal, the item's index and
 * the reward options before Go starts the tweens. The index staggers start times. Only the item
 * with index 0 reports completion to the goal, passing on the stored options.
 */
using System;
using InspectorHelpers;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Rewards
{
    [RequireComponent(typeof(CanvasGroup))]
    public class FlyingRewardItem: MonoBehaviour
    {
        [SerializeField, EditorAssigned, HeaderAttribute("Curves")]
        protected AnimationCurve        moveCurve;
        [SerializeField, EditorAssigned]
        protected AnimationCurve        alphaCurve;
        
        [SerializeField, EditorAssigned, Range(.1f, 2), HeaderAttribute("General"), Tooltip("Total move time")]
        protected float                 time            = .3f;
        [SerializeField, EditorAssigned, Range(.005f, .2f), Tooltip("Time between starts of single fx elements")]
        protected float                 delay;
        [SerializeField, EditorAssigned, Range(.1f, 1.3f), Tooltip("Scale coefficient for each fx element")]
        protected float                 scale           = 1;
        [SerializeField, EditorAssigned]
        [MinMaxSlider(0, 50)]
        protected Vector2               deviationRange;
        
        [SerializeField, EditorAssigned]
        protected Image                 icon;
        
        private RewardGoal              goal;
        private int                     n;
        
        private RewardOptions           _rewardOptions;
        
        
        public void SetSprite(Sprite sprite)
        {
            icon.sprite = sprite;
        }
        public void Init(RewardGoal goal, int n, RewardOptions rewardOptions)
        {
            this.goal           = goal;
            this.n              = n;
            _rewardOptions      = rewardOptions;
        }
        public void Go()
        {
            var startPoint                  = transform.position;
            var goalPoint                   = new Vector3(goal.GoalPosition.x, goal.GoalPosition.y, startPoint.z);
            
            // Takes a random point inside the unit circle, scaled by a value taken from
            // deviationRange, to bend the path sideways around the start.
            var rand                        = UnityEngine.Random.insideUnitCircle * deviationRange.FromRange();
            
            transform.localScale            = new Vector3(scale, scale, scale);
            
            var middlePoint                 = startPoint + new Vector3(rand.x, rand.y);
            // Repeating the start and end points makes them spline control points, so the path
            // begins at startPoint, curves through middlePoint and ends at goalPoint. The delay
            // staggers items: with delay 0.05, the item with n = 3 starts 0.15 seconds late.
            LeanTween.move(gameObject, new LTSpline(new []{startPoint, startPoint, middlePoint, goalPoint, goalPoint}), time)
                .setDelay(delay * n)
                .setEase(moveCurve)
                .setOnComplete(() =>
                {
                    goal.Punch();
                    
                    Destroy(gameObject);

                    // The item with index 0 starts first, so completion is reported when it lands,
                    // while later items may still be flying.
                    if (n == 0)
                    {
                        // Without options the goal is not told that the animation finished.
                        if (_rewardOptions == null)
                            return;
                        goal.FinishAnimation(_rewardOptions);
                        _rewardOptions      = null;
                    }
                });
            
            var canvasGroup                 = GetComponent<CanvasGroup>();
            canvasGroup.alpha               = 0;
            // The fade-in has no delay, so a staggered item fades in while it still waits at the
            // start.
            LeanTween.alphaCanvas(canvasGroup, 1, time).setEase(alphaCurve);
        }
    }
}

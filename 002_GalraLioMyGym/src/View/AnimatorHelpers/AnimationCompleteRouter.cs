/*
 * Forwards animation-complete notifications, received through the IAnimationComplete interface, to
 * a UnityEvent that carries the loop count, so code can subscribe to them.
 */
using UnityEngine;
using UnityEngine.Events;
using GalraLio.MyGym.View.AnimatorHelpers.StateMachineBehaviours;

namespace GalraLio.MyGym.View.AnimatorHelpers
{
    [DisallowMultipleComponent, AddComponentMenu("Kingdom/View/Animator Helpers/Animation Complete Router")]
    public class AnimationCompleteRouter : MonoBehaviour, IAnimationComplete
    {
        public class AnimationCompleteEvent : UnityEvent<int> { }

        AnimationCompleteEvent _animationCompleteEvent;
        public AnimationCompleteEvent animationCompleteEvent
        {
            get
            {
                if (_animationCompleteEvent == null)
                    _animationCompleteEvent = new AnimationCompleteEvent();
                return _animationCompleteEvent;
            }
        }

        void IAnimationComplete.OnAnimationComplete(int loopCount)
        {
            // The event is only created when animationCompleteEvent is first read, so until
            // something has read it, notifications are dropped because no listener could have
            // subscribed yet.
            if (_animationCompleteEvent != null)
                _animationCompleteEvent.Invoke(loopCount);
        }
    }
}

/*
 * Builds one tutorial step through chained calls and then runs it. Most builder methods only add
 * delegates to the start, finish, subscribe and until lists, so nothing visible happens until
 * Start launches a coroutine. That coroutine waits a frame and any delay, subscribes, and runs the
 * start actions in order. It then completes at once, polls a condition, or stays open until an
 * Until event fires. Complete and Destroy share the complete flag, so finish actions run at most
 * once per run. Complete also unsubscribes and reports through onCompletedCallback, while Destroy
 * does not report.
 */
using System;
using System.Collections;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.Core.EventSystem;
using DG.Tweening;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.Logic.Tutorial
{
    public class TutorStepLogic
    {
        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }

        [Inject]
        public LogicTutorial Logic { get; set; }

        /// <summary>
        /// This is read through Logic on every access, so Logic must be injected before any step
        /// action runs.
        /// </summary>
        public PresentationTutorial Presenter
        {
            get
            {
                return Logic.Presenter;
            }
        }

        /// <summary>
        /// Invoked once per completion with the cancelAllSteps flag; Destroy never invokes it.
        /// </summary>
        public readonly OnCompleteCallback onCompletedCallback = new OnCompleteCallback();

        /// <summary>
        /// Multicast delegates filled by the builder methods; their actions run in the order they
        /// were added.
        /// </summary>
        private Action subscribeActions;
        private Action unsubscribeActions;
        private Action startActions;
        private Func<bool> untilFuncs;
        private Action completeActions;

        /// <summary>
        /// Seconds to wait after the first frame before starting; 0 skips the wait, and Delay
        /// overwrites any earlier value.
        /// </summary>
        private float startDelay = 0;

        /// <summary>
        /// Set by the UnityEvent overloads of Until, so the step stays open waiting for an event
        /// instead of completing right after its start actions.
        /// </summary>
        private bool hasUntilEvents;

        private bool complete;
        private bool subscribed;
        private bool started;
        /// <summary>
        /// Set by Destroy and checked by the coroutine, so a destroyed step never starts and never
        /// keeps waiting.
        /// </summary>
        private bool destroyed;

        public virtual void Start()
        {
            // Resetting the flag lets a step run again after an earlier completion.
            complete = false;
            Coroutiner.StartCoroutine(DelayedStart());
        }

        public void Destroy()
        {
            // Destroy ends the step without reporting to onCompletedCallback.
            destroyed = true;
            if (!complete)
            {
                complete = true;
                // Finish actions run only if the start actions ran, because they undo what the
                // start actions showed.
                if (started && completeActions != null)
                {
                    completeActions();
                }

                // Subscribing first means the unsubscribe actions run even when the step was
                // destroyed before it had subscribed.
                TrySubscribe();
                TryUnsubscribe();
            }
        }

        private IEnumerator DelayedStart()
        {
            //to allow all on start events to occur first
            yield return null;

            if (startDelay > 0)
                yield return new WaitForSeconds(startDelay);

            // A Destroy during the first frame or the delay leaves the step without subscribing or
            // showing anything.
            if (destroyed)
                yield break;

            TrySubscribe();
            started = true;

            if (startActions != null)
            {
                // Each start action is called separately, so one that completes the step, such as
                // the BreakAtStartIf check, stops the rest from running.
                foreach (Action action in startActions.GetInvocationList())
                {
                    action();

                    if (complete)
                        break;
                }
            }

            if (complete == false)
            {
                // With no Until event and no condition, the step ends as soon as its start actions
                // have run.
                if (hasUntilEvents == false && untilFuncs == null)
                    Complete(false);

                if (untilFuncs != null && !complete)
                {
                    // Polled every frame. A Destroy also ends the wait, and the Complete call
                    // after it then does nothing, because Destroy already set complete.
                    yield return new WaitUntil(() =>
                    {
                        return destroyed || untilFuncs();
                    });
                    
                    Complete(false);
                }
            }
        }

        void TrySubscribe()
        {
            if (subscribed == false && subscribeActions != null)
            {
                subscribeActions();
                subscribed = true;
            }
        }

        void TryUnsubscribe()
        {
            if (subscribed == true)
            {
                if (unsubscribeActions != null)
                {
                    unsubscribeActions();
                }
                subscribed = false;
            }
        }

        public virtual void Complete(bool cancelAllSteps)
        {
            // The flag makes repeated triggers, such as an event firing after the condition
            // already held, finish the step only once.
            if (complete == false)
            {
                complete = true;
                if (completeActions != null)
                {
                    completeActions();
                }

                // Unsubscribing follows the finish actions, and the callback is invoked last,
                // after all teardown.
                TryUnsubscribe();

                onCompletedCallback.Invoke(cancelAllSteps);
            }
        }

        //MEANINGFUL METHODS

        public TutorStepLogic ShowOverheadArrowAt(Func<IWorldPositionProvider> worldPositionProviderGetter,
            Vector3 screenPositionShift = default, Vector3 rotationEuler = default)
        {
            // The arrow is shown when the step starts and is hidden, keyed by this step, when it
            // finishes.
            Do(() =>
            {
                Presenter.ShowArrow(this, worldPositionProviderGetter, screenPositionShift, rotationEuler);
            });
            
            DoAtFinish(() =>
            {
                Presenter.HideArrow(this);
            });

            return this;
        }
        public TutorStepLogic ShowOverheadArrowAt(Func<Transform> transformGetter, 
            Vector3 screenPositionShift = default, 
            Vector3 rotationEuler = default)
        {
            Do(() =>
            {
                Presenter.ShowArrow(this, transformGetter, screenPositionShift, rotationEuler);
            });
            DoAtFinish(() =>
            {
                Presenter.HideArrow(this);
            });

            return this;
        }

        public TutorStepLogic Until(UnityEvent finishOnEvent)
        {
            hasUntilEvents = true;
            // The same delegate instance is kept, so the finish action removes exactly the
            // listener that was added.
            UnityAction action = () =>
            {
                Complete(false);
            };

            Do(() =>
            {
                finishOnEvent.AddListener(action);
            });

            DoAtFinish(() =>
            {
                finishOnEvent.RemoveListener(action);
            });

            return this;
        }

        public TutorStepLogic Until<T>(UnityEvent<T> finishOnEvent)
        {
            hasUntilEvents = true;
            UnityAction<T> action = (a) =>
            {
                Complete(false);
            };

            Do(() =>
            {
                finishOnEvent.AddListener(action);
            });

            DoAtFinish(() =>
            {
                finishOnEvent.RemoveListener(action);
            });

            return this;
        }

        public TutorStepLogic Until(Func<bool> condition)
        {
            if (untilFuncs == null)
            {
                untilFuncs = () => condition();
            }
            else
            {
                untilFuncs += condition;
            }

            return this;
        }

        public TutorStepLogic Do(Action action)
        {
            // Start actions run after the step subscribes, in the order they were added.
            startActions += action;

            return this;
        }

        public TutorStepLogic DoAtFinish(Action action)
        {
            completeActions += action;

            return this;
        }

        public TutorStepLogic Subscribe(Action subscribe, Action unsubscribe)
        {
            subscribeActions += subscribe;
            unsubscribeActions += unsubscribe;

            return this;
        }

        public TutorStepLogic Delay(float time)
        {
            startDelay = time;

            return this;
        }

        public TutorStepLogic ShowTutorialMessage(string message, bool anchoredAtLeftSide = true, Sprite customAvatar = null)
        {
            Do(() =>
            {
                Presenter.ShowTextHintMessage(message, anchoredAtLeftSide, customAvatar);
            });

            DoAtFinish(() =>
            {
                Presenter.gui.tutorialMsg.HideTextHint();
            });

            return this;
        }

        public TutorStepLogic MoveCamera(Func<Transform> targetGetter, bool lockCameraForStep = false, Action<bool> onComplete_ = null)
        {
            Do(() =>
            {
                Transform targetTransform = targetGetter();
                // A null target leaves the camera where it is, but the step still continues.
                if (targetTransform == null)
                    return;

                Vector3 targetPos = targetTransform.position;
                CameraController.instance.CenterCameraOn(targetPos, onComplete_);
            });

            // The lock is queued after the move among the start actions and is released on finish.
            if (lockCameraForStep)
                LockCameraForStep();

            return this;
        }

        public TutorStepLogic MoveCamera(Vector3 target, bool lockCameraForStep = false, Action<bool> onComplete_ = null, bool use3D = false)
        {
            Do(() =>
            {
                if (use3D)
                    target = ProjectToGround(target);

                CameraController.instance.CenterCameraOn(target, onComplete_);
            });
            
            if (lockCameraForStep)
                LockCameraForStep();

            return this;
        }

        public TutorStepLogic AnimateCamera(Vector3? position, float? rotation = null, float? zoom = null, bool projectPosition = false, Action<bool> onComplete_ = null)
        {
            // This runs immediately while the step is being built rather than being queued through
            // Do. With projectPosition set, the position is first moved onto the ground plane.
            if (position.HasValue && projectPosition)
                position = ProjectToGround(position.Value);

            CameraMovement movement = new CameraMovement
            {
                Position = position,
                Rotation = rotation,
                Zoom = zoom
            };
            movement.OnComplete += onComplete_;
            CameraController.instance.Animate(movement);

            return this;
        }

        public TutorStepLogic MoveCamera(Func<IWorldPositionProvider> targetGetter, bool lockCameraForStep = false, Action<bool> onComplete_ = null, bool use3D = false)
        {
            Do(() =>
            {
                Vector3 targetPos = targetGetter().GetWorldPosition();
                // The height is set to 0 before any projection.
                targetPos = new Vector3(targetPos.x, 0, targetPos.z);

                if (use3D)
                    targetPos = ProjectToGround(targetPos);

                CameraController.instance.CenterCameraOn(targetPos, onComplete_);
            });

            if (lockCameraForStep)
                LockCameraForStep();

            return this;
        }

        public TutorStepLogic LockCameraForStep()
		{
            Do (() => 
			{
				Presenter.LockCamera(true);
			});

            DoAtFinish (() => 
			{ 
				Presenter.LockCamera(false);
			});

            return this;
        }

		public TutorStepLogic DebugName(string name)
		{
			return this;
		}

        public TutorStepLogic BreakAtStartIf(Func<bool> condition, bool cancelAllSteps = false)
		{
			Do (() => 
			{
				// This runs as a start action, so a true condition completes the step before any
				// later start actions run. The cancelAllSteps flag is passed on to
				// onCompletedCallback.
				if (condition())
                {
					Complete(cancelAllSteps);
				}
			});

			return this;
		}

        public TutorStepLogic ShowRect(Func<IWorldPositionProvider> targetGetter, Vector2 rectSize, Vector2 offset, bool isRectVisible = true, bool useCircle = false)
        {
            Do(() =>
            {
                Presenter.ShowRectAt(targetGetter(), rectSize, offset, isRectVisible);
            });
            DoAtFinish(() =>
            {
                Presenter.HideRect();
            });

            return this;
		}

        public TutorStepLogic ShowRect(Func<RectTransform> targetGetter, bool isShadowVisible = true, bool useCircle = false)
        {
            Do(() =>
            {
                Presenter.ShowRectAt(targetGetter(), Vector2.zero, isShadowVisible);
            });
            DoAtFinish(() =>
            {
                Presenter.HideRect();
            });

            return this;
        }

        public TutorStepLogic ShowBlockRect(bool isRectVisible = true)
		{
			Do (() => 
			{
                Presenter.ShowBlockRect(isRectVisible);
			});
            DoAtFinish(() =>
            {
                Presenter.HideRect();
            });

			return this;
		}

        public TutorStepLogic Wait(float delay)
        {
            // A private event fired by a DOTween delayed call, which Until then waits for. If the
            // step finished earlier, its finish action has already removed the listener, so the
            // late call changes nothing.
            UnityEvent wait = new UnityEvent();
            Do(() =>
            {
                DOVirtual.DelayedCall(delay, () =>
                {
                    wait.Invoke();
                });
            });

            return Until(wait);
        }

        Vector3 ProjectToGround(Vector3 pos)
        {
            // Casts from pos along the main camera's forward direction onto the horizontal plane
            // at height 0. For example, from (0,10,0) looking straight down it returns (0,0,0).
            // When the ray misses the plane, pos is returned unchanged.
            Plane ground = new Plane(Vector3.up, Vector3.zero);
            Ray ray = new Ray(pos, Camera.main.transform.forward);

            float distance;
            if (ground.Raycast(ray, out distance))
                return ray.GetPoint(distance);

            return pos;
        }
    }
}

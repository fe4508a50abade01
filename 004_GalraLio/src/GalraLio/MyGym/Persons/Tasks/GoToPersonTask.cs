/*
 * Moves a person to a destination that is resolved once to a world point. A coroutine either
 * starts NavMesh navigation or handles a target within stopping distance by interpolating or
 * staying put. On start the task subscribes to the navigation controller's completion event and
 * unsubscribes in OnComplete. Between those two points, callbacks from navigation and from the
 * coroutine decide when the stored result flips. UpdateDestinationTo retargets a running task by
 * stopping movement and the current coroutine before launching a new one.
 */
using System;
using System.Collections;
using System.Linq;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.DestinationConverters;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.NavigationHelpers;
using UnityEngine;
using UnityEngine.AI;


namespace GalraLio.MyGym.Persons.Tasks
{
	/// <summary>
	/// Task that walks a person to a destination resolved to a world point when the task starts,
	/// and completes when the navigation controller reports Complete or the target is too close
	/// to walk to.
	/// </summary>
	public class GoToPersonTask : PersonTask
	{
		/// <summary>
		/// Resolved from destination in OnStart and UpdateDestinationTo; the coroutine reads it
		/// only after its first frame yield.
		/// </summary>
		private Vector3 targetWorldPos;
	    /// <summary>
	    /// Never set back to Running, so once a callback marks it Complete, a restarted job cannot
	    /// reopen the task.
	    /// </summary>
	    private UpdateResult updateResult = UpdateResult.Running;
	    private Destination destination;
	    private MovementSettings movementSettings;
	    /// <summary>
	    /// The coroutine started by the latest StartMoving call; UpdateDestinationTo stops this one
	    /// before starting another.
	    /// </summary>
	    private IEnumerator startMovementJob;

	    public GoToPersonTask(Destination destination, MovementSettings movementSettings)
	    {
	        this.movementSettings = movementSettings;
	        this.destination = destination;
	    }

	    /// <summary>
	    /// Filled by injection and used in OnStart, so it must be set before the task starts.
	    /// </summary>
	    [Inject]
	    public IWorldPositionGetter WorldPositionGetter { get; set; }

	    /// <summary>
	    /// Failed and AlreadyAtDestination restart the movement job rather than ending the task; a
	    /// restarted job that finds the target too close completes it through OnMovementComplete.
	    /// </summary>
	    private void OnNavigationComplete(NavigationController.NavigationResult obj)
	    {
	        switch (obj)
	        {
	            case NavigationController.NavigationResult.Failed:
	            case NavigationController.NavigationResult.AlreadyAtDestination:
	                StartMoving();
	                break;
	            default:
	                // Any other result, such as Success, leaves the task running.
	                if (obj == NavigationController.NavigationResult.Complete) updateResult = UpdateResult.Complete;
	                break;
	        }
	    }

	    /// <summary>
	    /// The result is set only by the navigation or movement callback, so this keeps returning
	    /// Running until one of them completes the task.
	    /// </summary>
	    public override UpdateResult OnUpdate(float dt)
	    {
	        return updateResult;
		}

		/// <summary>
		/// Runs once Update sees a non-Running result: it stops navigation, sets the idle
		/// animation, then detaches the handler added in OnStart.
		/// </summary>
		protected override void OnComplete()
		{
		    PerformStopMovement();
		    PersonView.NavigationController.onNavigationComplete -= OnNavigationComplete;
		}

	    protected override bool OnStart()
	    {
	        // Subscribed before the job starts, so results from the navigation that the job starts
	        // reach OnNavigationComplete.
	        PersonView.NavigationController.onNavigationComplete += OnNavigationComplete;
	        targetWorldPos = WorldPositionGetter.GetWorldPositionOf(destination, PersonView);
            StartMoving();

	        // PersonTask.Start ignores this value, so returning true has no effect on whether the
	        // task counts as started.
	        return true;
	    }

	    private void StartMoving()
	    {
	        // Each call builds a new coroutine that uses animation-switching link traversal and
	        // the runtime transfer area mask, and reports to OnMovementComplete.
	        startMovementJob = StartMovementJob(
	            movementSettings,
	            NavigationController.LinkTraverseMode.SwitchAnimation,
	            PersonView.RuntimeCharacterSetupData.transferAreaMask,
	            OnMovementComplete);
	        Coroutiner.StartCoroutine(startMovementJob);
	    }

	    /// <summary>
	    /// A target too close to navigate to raises no navigation event, so it completes the task
	    /// here.
	    /// </summary>
	    private void OnMovementComplete(int arg1, MovementResult arg2)
	    {
            Debug.Log($"Movement Complete! {arg1}, {arg2} {PersonView.gameObject.name}");
            if (arg2 == MovementResult.TargetTooClose) updateResult = UpdateResult.Complete;

        }

	    private IEnumerator StartMovementJob(IMovementSettingsInfo movementSettingsInfo, NavigationController.LinkTraverseMode linkTraverseMode, int areaMask, Action<int, MovementResult> onMovementComplete)
	    {
	        // Defers the work by one frame, so callers such as OnStart return before navigation
	        // begins.
	        yield return null;

	        var navigationController = PersonView.NavigationController;
	        var navMeshAgent = PersonView.NavMeshAgent;
	        var travelToSelf = targetWorldPos - PersonView.Position;
	        var travelDistance = travelToSelf.magnitude;

	        // Navigation starts only when the distance exceeds the stopping distance, or
	        // Mathf.Epsilon if that is larger. Example: with a stopping distance of 0.5, a target
	        // 2 away navigates and one 0.3 away takes the short-range branch.
	        if (travelDistance > Math.Max(PersonView.NavMeshAgent.stoppingDistance, Mathf.Epsilon))
	        {
	            var speed = GetMovementSpeed(movementSettingsInfo.mode);

	            var result = navigationController.StartNavigation(
	                targetWorldPos,
	                speed,
	                linkTraverseMode,
	                movementSettingsInfo.priorityDelta,
	                areaMask);

	            // Success only means navigation began; the path may still be pending.
	            if (result == NavigationController.NavigationResult.Success)
	            {
	                var rotateTweenId = -1;

	                // Waits while the path is computed, but ends early if the controller is
	                // disabled in the meantime.
	                if (navigationController.enabled && navMeshAgent.pathPending) yield return new WaitWhile(() => navigationController.enabled && navMeshAgent.pathPending);
	                var failed = false;

	                if (navigationController.enabled)
	                {
	                    // Optional turn toward the first steering point before walking, skipped
	                    // when the rotation speed is zero or negative.
	                    if (PersonView.ActorSettings.moveStartRotationSpeed > 0)
	                    {
	                        var lookDirection = (navMeshAgent.steeringTarget - PersonView.transform.position).normalized;
	                        // Flattened so the person only turns about the vertical axis; a
	                        // steering point straight above or below gives a zero vector and skips
	                        // the turn.
	                        lookDirection.y = 0;
	                        if (lookDirection != Vector3.zero)
	                        {
	                            var lookRotation = Quaternion.LookRotation(lookDirection);
	                            var angle = Quaternion.Angle(lookRotation, PersonView.transform.rotation);
	                            if (angle > 0)
	                            {
	                                // Agent rotation is switched off so it does not fight the
	                                // tween; it is switched back on after the tween below.
	                                navMeshAgent.updateRotation = false;
	                                // Time grows linearly with the angle in degrees: at a speed of
	                                // 180, a 90 degree turn takes 0.5.
	                                var timeToRotate = (1 / PersonView.ActorSettings.moveStartRotationSpeed) * angle;
	                                rotateTweenId = LeanTween.rotate(PersonView.gameObject, lookRotation.eulerAngles, timeToRotate).id;
	                            }
	                        }
	                    }

	                    var modeAnimIndex = (int)GetWalkingAnimation(movementSettingsInfo.mode, movementSettingsInfo.blendAnimations);
					    SetAnimation(CharacterCategory.Walking, modeAnimIndex, 1f);

					    // Holds off until animator layer 0 has finished its transition into the
					    // walk.
					    yield return new WaitUntil(() => !PersonView.Animator.IsInTransition(0));
	                }
	                else failed = true;

	                // rotateTweenId stays -1 when no turn was started. Otherwise a still-enabled
	                // controller waits for the turn to end, and a disabled one cancels the turn.
	                if (rotateTweenId >= 0)
	                {
	                    if (navigationController.enabled)
	                    {
	                        yield return new WaitWhile(() => LeanTween.isTweening(rotateTweenId));
	                    }
	                    else
	                    {
	                        LeanTween.cancel(rotateTweenId);
	                    }
	                }

	                // Restored on every path through this branch, including when no tween ran.
	                navMeshAgent.updateRotation = true;

	                // this means it was terminated from outdoor
	                if (!navigationController.enabled) failed = true;

	                if (!failed)
	                {
	                    // OnMovementComplete only logs a Completed result, so on this path the
	                    // task ends when the navigation controller raises Complete.
	                    ReportMovementCompleteResult(MovementResult.Completed, onMovementComplete);
	                }
	                else
	                {
	                    ReportMovementCompleteResult(MovementResult.OutdoorAbortion);
	                }
	            }
	            else if (result == NavigationController.NavigationResult.AlreadyAtDestination)
	            {
	                // No move is needed: movement is stopped and reported as Completed, which
	                // OnMovementComplete only logs.
	                PerformStopMovement();
	                ReportMovementCompleteResult(MovementResult.Completed, onMovementComplete);
	            }
	            else if (result == NavigationController.NavigationResult.Failed)
	            {
	                // NavmeshAgentFailure does not match TargetTooClose in OnMovementComplete, so
	                // it leaves the task Running.
	                PerformStopMovement();
	                ReportMovementCompleteResult(MovementResult.NavmeshAgentFailure, onMovementComplete);
	            }
	        }
	        else
	        {
	            var roomSetupData = PersonView.RuntimeCharacterSetupData;
	            // Short-range branch. When quickInterpolationDistance is positive and the target
	            // is farther than it, the person is interpolated over quickInterpolationTime;
	            // otherwise it stays put. Example: stopping distance 0.5 and quick distance 0.2
	            // interpolate at 0.4 but not at 0.1.
	            if (roomSetupData.csd.quickInterpolationDistance > Mathf.Epsilon && travelDistance > roomSetupData.csd.quickInterpolationDistance)
	            {
	                var data = new NavigationPoint(targetWorldPos, PersonView.transform.rotation, roomSetupData.csd.quickInterpolationTime, roomSetupData.csd.quickInterpolationTime);
	                yield return data.InterpolateTo(PersonView.gameObject);
	            }

	            PerformStopMovement();
	            ReportMovementCompleteResult(MovementResult.TargetTooClose, onMovementComplete);
	        }
	    }

	    private float GetMovementSpeed(MovementMode mode)
	    {
	        // Clamps the mode's integer value into the speeds array. Example: with three speeds, a
	        // value of 5 uses index 2 and a negative value uses index 0.
	        var modeIdx = Math.Min(PersonView.ActorSettings.movementSpeeds.Length - 1, Math.Max(0, (int)mode));
	        return PersonView.ActorSettings.movementSpeeds[modeIdx];
	    }

	    private void ReportMovementCompleteResult(MovementResult result, Action<int, MovementResult> newOnMovementComplete = null)
	    {
	        // A null callback turns the report into a no-op; otherwise the person's Id is passed
	        // first.
	        if (newOnMovementComplete == null) return;
	        newOnMovementComplete(PersonView.Person.Id, result);
	    }

	    /// <summary>
	    /// Stops navigation only when both the agent and an enabled controller exist, but always
	    /// zeroes the velocity parameter and switches to idle.
	    /// </summary>
	    private void PerformStopMovement()
	    {
	        var navigationController = PersonView.NavigationController;
	        var navAgent = PersonView.NavMeshAgent;

	        if (navAgent != null && navigationController != null && navigationController.enabled)
	        {
	            navigationController.StopMovement();
	        }

	        PersonView.Animator.SetFloat(PersonView.ActorSettings.velocityAnimatorParameterHashId, 0.0f);

	        SetIdle();
	    }

	    protected static AnimationWalking GetWalkingAnimation(MovementMode mode, bool blendAnimations)
	    {
	        // Blending overrides the mode, and any mode not listed below also falls back to
	        // Generic.
	        if (blendAnimations) return AnimationWalking.Generic;

	        switch (mode)
	        {
	            case MovementMode.Slow:
	                return AnimationWalking.Slow;
	            case MovementMode.Normal:
	                return AnimationWalking.Normal;
	            case MovementMode.Fast:
	                return AnimationWalking.Fast;
	        }

	        return AnimationWalking.Generic;
	    }

	    /// <summary>
	    /// Uses startMovementJob from the last StartMoving call, so it applies to a task that has
	    /// already started. It resolves the new point, stops navigation and the old coroutine, then
	    /// starts moving again.
	    /// </summary>
	    public void UpdateDestinationTo(Destination destination, MovementSettings movementSettings)
	    {
	        this.movementSettings = movementSettings;
	        this.destination = destination;
	        targetWorldPos = WorldPositionGetter.GetWorldPositionOf(destination, PersonView);
            NavigationController.StopMovement();
            Coroutiner.StopCoroutine(startMovementJob);

            StartMoving();
        }
    }
}

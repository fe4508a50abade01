/*
 * An Animator state behaviour that moves the object's WaypointsWalker toward its target waypoint
 * while the state is active. On entry it finds the walker and the MovementSpeeds entry whose name
 * matches speedsTag. It marks itself entered only if both exist and a speed parameter is set;
 * otherwise update and exit do nothing. Each update steps position and rotation toward the target,
 * and for interpolated waypoints it blends the speed multiplier along the segment. On arrival it
 * can raise the at-waypoint bool, then asks the walker for the next target.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.WaypointsWalker.StateMachineBehaviours
{
    public class WaypointsWalkerStateBehaviour : StateMachineBehaviour
    {
        /// <summary>
        /// Names the MovementSpeeds entry on the walker; an empty tag matches nothing, so the state
        /// never becomes entered.
        /// </summary>
        public string speedsTag = string.Empty;
        public string atWaypointParameter = string.Empty;
        public string speedMultiplierParameter = string.Empty;

        private WaypointsWalker waypointsWalker;
        private MovementSpeeds movementSpeeds;

        /// <summary>
        /// Holds the last value written to the speed parameter so repeated SetFloat calls can be
        /// skipped; it is reset to 0 on exit.
        /// </summary>
        private float cachedAnimSpeedMultiplier;
        /// <summary>
        /// Blocks re-entry and gates update and exit; it is set only when speeds and the speed
        /// parameter are both available.
        /// </summary>
        private bool entered;

        private int atWaypointParamId;
        private int speedMultiplierParamId;

        private void OnEnable()
        {
            // Each hash is computed once; a hash of 0 means "no parameter" in every check below.
            if (atWaypointParameter.Length > 0 && atWaypointParamId == 0)
            {
                atWaypointParamId = Animator.StringToHash(atWaypointParameter);
            }

            if (speedMultiplierParameter.Length > 0 && speedMultiplierParamId == 0)
            {
                speedMultiplierParamId = Animator.StringToHash(speedMultiplierParameter);
            }
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (entered)
            {
                return;
            }

            // The walker is looked up on each entry until it is found, then cached.
            if (waypointsWalker == null)
            {
                waypointsWalker = animator.gameObject.GetComponent<WaypointsWalker>();
            }

            if (waypointsWalker != null)
            {
                if (movementSpeeds == null)
                {
                    movementSpeeds = GetMovementSpeeds();
                }

                if (movementSpeeds != null && speedMultiplierParamId != 0)
                {
                    // A factor of 0 picks the previous waypoint's multiplier for interpolated
                    // segments, which is the speed at the start of the segment.
                    UpdateSpeedMultiplierParam(animator, GetMovementSpeedMultiplier(0.0f));
                    entered = true;
                }
            }

            // The flag is cleared on every entry, even when the state does not become entered.
            if (atWaypointParamId != 0)
            {
                animator.SetBool(atWaypointParamId, false);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!entered)
            {
                return;
            }

            if (atWaypointParamId != 0)
            {
                animator.SetBool(atWaypointParamId, false);
            }

            entered = false;
            cachedAnimSpeedMultiplier = 0f;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!entered)
            {
                return;
            }

            var target = waypointsWalker.targetWaypoint;
            var prev = waypointsWalker.previousWaypoint;

            if (target != null && prev != null)
            {
                // The step length per frame is deltaTime times moveSpeed, and in Interpolate mode
                // also times the blended multiplier; Jump mode ignores the waypoint multiplier
                // here.
                float timeMultiplier = Time.deltaTime;

                switch (target.movementSwitchMode)
                {
                    case Waypoint.MovementSwitchMode.Jump:
                        timeMultiplier *= movementSpeeds.moveSpeed;
                        break;
                    case Waypoint.MovementSwitchMode.Interpolate:
                        // The progress fraction is the distance travelled from prev divided by the
                        // segment length. For example, prev at 0, target at 10 and walker at 4
                        // give 0.4. A zero-length segment uses 1.0 to avoid dividing by zero.
                        float distance = (prev.position - target.position).magnitude;
                        float mul = distance > Mathf.Epsilon
                            ? GetMovementSpeedMultiplier((waypointsWalker.transform.position - prev.position).magnitude / distance)
                            : 1.0f;

                        if (speedMultiplierParamId != 0)
                        {
                            UpdateSpeedMultiplierParam(animator, mul);
                        }

                        timeMultiplier *= movementSpeeds.moveSpeed * mul;
                        break;
                }

                // MoveTowards never overshoots, so the walker lands exactly on the target; the
                // next step is then zero and the else branch runs.
                var newPosition = Vector3.MoveTowards(waypointsWalker.transform.position, target.position, timeMultiplier);
                if (Vector3.Distance(newPosition, waypointsWalker.transform.position) > Mathf.Epsilon)
                {
                    waypointsWalker.transform.position = newPosition;
                    // Rotation advances at the target's degrees per second only while the walker
                    // is moving, so turning stops once the position arrives.
                    float ang = target.rotationSpeed * Time.deltaTime;
                    waypointsWalker.transform.rotation = Quaternion.RotateTowards(waypointsWalker.transform.rotation, target.rotation, ang);

                    if (atWaypointParamId != 0)
                    {
                        // Once set at a waypoint, the flag is cleared after the walker moves
                        // waypointProximityDistance away from the previous waypoint.
                        if (animator.GetBool(atWaypointParamId))
                        {
                            if (Vector3.Distance(newPosition, prev.position) >= waypointsWalker.waypointProximityDistance)
                            {
                                animator.SetBool(atWaypointParamId, false);
                            }
                        }
                    }
                }
                else
                {
                    // The flag is raised only when the reached waypoint asks for it.
                    if (target.atWaypointSignal && atWaypointParamId != 0)
                    {
                        animator.SetBool(atWaypointParamId, true);
                    }

                    waypointsWalker.SetNextTargetWaypoint();
                    // Resets the animation speed to the start of the new segment, using factor 0.
                    UpdateSpeedMultiplierParam(animator, GetMovementSpeedMultiplier(0.0f));
                }
            }
        }

        /// <summary>
        /// A linear search by name where the first match wins; returns null when the tag is empty
        /// or not found.
        /// </summary>
        private MovementSpeeds GetMovementSpeeds()
        {
            if (speedsTag.Length > 0)
            {
                for (int i = 0; i < waypointsWalker.movementSpeeds.Length; i++)
                {
                    MovementSpeeds ms = waypointsWalker.movementSpeeds[i];

                    if (speedsTag == ms.name)
                    {
                        return ms;
                    }
                }
            }

            return null;
        }

        private float GetAnimationSpeedMultiplier(MovementSpeeds ms)
        {
            if (waypointsWalker != null && ms != null && waypointsWalker.targetWaypoint != null)
            {
                return ms.animMultiplier * ms.moveSpeed;
            }

            return 0.0f;
        }

        /// <summary>
        /// Returns 0 when there is no target or the mode is not handled. Jump uses the target's
        /// multiplier. Interpolate lerps from prev to target by factor, with Mathf.Lerp clamping
        /// factor to 0..1, and falls back to the target's multiplier when there is no previous
        /// waypoint.
        /// </summary>
        private float GetMovementSpeedMultiplier(float factor)
        {
            var target = waypointsWalker.targetWaypoint;

            if (target != null)
            {
                switch (target.movementSwitchMode)
                {
                    case Waypoint.MovementSwitchMode.Jump:
                        return target.movementSpeedMultiplier;
                    case Waypoint.MovementSwitchMode.Interpolate:
                        var prev = waypointsWalker.previousWaypoint;
                        if (prev != null)
                        {
                            return Mathf.Lerp(prev.movementSpeedMultiplier, target.movementSpeedMultiplier, factor);
                        }
                        else
                        {
                            return target.movementSpeedMultiplier;
                        }
                }
            }

            return 0.0f;
        }

        private void UpdateSpeedMultiplierParam(Animator animator, float movementSpeedMultiplier)
        {
            // The value is moveSpeed times animMultiplier times the waypoint multiplier, e.g. 2 ×
            // 0.5 × 1.5 = 1.5.
            float newAnimSpeedMultiplier = movementSpeeds.moveSpeed * movementSpeeds.animMultiplier * movementSpeedMultiplier;

            if (cachedAnimSpeedMultiplier != newAnimSpeedMultiplier)
            {
                // Values at or below Epsilon are not written and are not cached, so the parameter
                // keeps its last positive value.
                if (newAnimSpeedMultiplier > Mathf.Epsilon)
                {
                    animator.SetFloat(speedMultiplierParamId, newAnimSpeedMultiplier);
                    cachedAnimSpeedMultiplier = newAnimSpeedMultiplier;
                }
            }
        }
    }
}

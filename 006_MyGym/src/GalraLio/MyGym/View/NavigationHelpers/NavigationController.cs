/*
 * Drives a NavMeshAgent toward a destination and reports how each trip ends. StartNavigation
 * configures the agent and enables this component. Update then runs each frame to walk off-mesh
 * links by hand when asked, wait out time near the destination, and detect being stuck, shrinking
 * the agent radius before giving up. Endings seen in Update call StopMovement, which restores
 * agent settings and disables the component, and then raise onNavigationComplete, so Update only
 * runs while a trip is active.
 */
using UnityEngine;
using UnityEngine.AI;

namespace GalraLio.MyGym.View.NavigationHelpers
{
    [RequireComponent(typeof(NavMeshAgent))]
    [AddComponentMenu("Kingdom/View/Navigation Helpers/Navigation Controller")]
    public class NavigationController : MonoBehaviour
    {
        /// <summary>
        /// Aliases share the underlying values, so OffMeshLink cannot be told apart from Automatic,
        /// nor WallPointType or SwitchAnimation from Manual.
        /// </summary>
        public enum LinkTraverseMode
        {
            Automatic,
            Manual,
            /// <summary>
            /// None turns off automatic link traversal without starting the manual coroutine, so
            /// nothing moves the agent across a link.
            /// </summary>
            None,
            // Names the character code uses for the same modes.
            OffMeshLink = Automatic,
            WallPointType = Manual,
            SwitchAnimation = Manual
        }

        public enum NavigationResult
        {
            Complete,
            Failed,
            Stuck,
            NoNavMesh,
            AlreadyAtDestination,
            // Names the character code uses for the same results.
            Success = Complete,
            Failure = Failed
        }
        
        [Tooltip("Multiplier for agent's height to use as 'max distance' limiter to use in a call to NavMesh.SamplePosition().")]
        [SerializeField]
        [Range(1f, 10f)]
        protected float sampleAreaMaxDistanceHeightMultiplier = 2f;
        
        [Tooltip("Time to wait until real stop when already in proximity of destination.")]
        [SerializeField]
        protected float stoppingDecisionTime = 0.5f;
        
        [Tooltip("Time passed in a stuck detected state after which it's decided that actor is stuck forever and failed to navigate.")]
        [SerializeField]
        protected float stuckDecisionTime = 1.5f;
        
        /// <summary>
        /// When a window shows enough movement, the accumulated stuck time drops by the window
        /// length times this factor: 0.75 over a 0.333 s window removes about 0.25 s.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        protected float stuckDecisionTimeKnobackFactor = 0.75f;
        
        [Tooltip("Percentage (0..1) of navigation agent speed below which agent's velocity is starting to be treated as 'stuck'.")]
        [Range(0f, 1f)]
        [SerializeField]
        protected float stuckDecisionVelocityFactor = 0.25f;
        
        [Tooltip("Time range to use for measuring real passed distance and decide to go to 'stuck detection' state.")]
        [SerializeField]
        protected float stuckDetectionTime = 0.333f;
        
        [Tooltip("Percentage (0..1) of initial agent radius below which agent's radius is not reduced.")]
        [Range(0f, 1f)]
        [SerializeField]
        protected float stuckFixingMinAgentRadius = 0.25f;
        
        [Tooltip("Rate of radius reducing speed per second of time passed in a 'stuck fixing state'\n\n(e.g. 0.5 means 'reduce radius by factor of 1/2 if staying in fixing state for 1 second').")]
        [SerializeField]
        [Range(0f, 10f)]
        protected float stuckFixingRadiusChangeRate = 0.75f;
        
        [Tooltip("Time passed in a stuck detected state after which actor tries to pass by reducing its radius.")]
        [SerializeField]
        protected float stuckFixingTime = 0.5f;
        
        [SerializeField]
        protected bool updateUpAxis = false;

        public event System.Action<NavigationResult> onNavigationComplete;
        public event System.Action onNavigationUpdate;

        private NavMeshAgent navMeshAgent;

        public Vector3 velocity
        {
            get { return navMeshAgent != null ? navMeshAgent.velocity : Vector3.zero; }
        }

        /// <summary>
        /// Optional; its result is subtracted from the initial avoidance priority whenever movement
        /// stops.
        /// </summary>
        public System.Func<int> onGetStoppedAvoidanceDelta;

        private float initialAgentRadius;
        private int initialAvoidancePriority;
        private System.Collections.IEnumerator linkTraverseJob;
        private LinkTraverseMode linkTraverseMode;
        private float stuckDecisionVelocity;
        /// <summary>
        /// -1 marks that no distance sample has been taken yet in the current stuck-detection run.
        /// </summary>
        private float previousRemainingDistance = -1f;
        private float stuckDetectionTimeLeft;
        private float timePassedInStuckDetectionState;
        private float timePassedInProximity;

        private void Awake()
        {
            navMeshAgent = GetComponent<NavMeshAgent>();
            initialAvoidancePriority = navMeshAgent.avoidancePriority;
            initialAgentRadius = navMeshAgent.radius;
            // The starting mode mirrors the agent's own setting until StartNavigation overrides
            // it.
            linkTraverseMode = navMeshAgent.autoTraverseOffMeshLink ? LinkTraverseMode.Automatic : LinkTraverseMode.Manual;
        }


        private void Start()
        {
            if (navMeshAgent != null)
            {
                navMeshAgent.updateUpAxis = updateUpAxis;
                // Stays disabled so Update only runs after StartNavigation enables it.
                enabled = false;
            }
        }


        private void Update()
        {
            if (navMeshAgent == null || !navMeshAgent.isOnNavMesh)
            {
                // Losing the agent or the NavMesh mid-trip ends the trip with NoNavMesh.
                StopMovement();
                Debug.LogWarning("Missing NavMeshAgent or not on NavMesh, stopping!");
                onNavigationComplete?.Invoke(NavigationResult.NoNavMesh);
                return;
            }

            // While on a link in manual mode, the coroutine moves the agent, and the proximity and
            // stuck checks below are skipped.
            if (linkTraverseMode == LinkTraverseMode.Manual && navMeshAgent.isOnOffMeshLink &&
                navMeshAgent.currentOffMeshLinkData.valid)
            {
                if (linkTraverseJob == null)
                {
                    // The target is raised by baseOffset because the coroutine moves the transform
                    // directly, not the agent's NavMesh position.
                    linkTraverseJob = TraverseLinkLinear(navMeshAgent.currentOffMeshLinkData.endPos +
                                                         Vector3.up * navMeshAgent.baseOffset);
                    StartCoroutine(linkTraverseJob);
                }

                onNavigationUpdate?.Invoke();
                return;
            }

            var hasPath = navMeshAgent.hasPath;
            var pathPending = navMeshAgent.pathPending;
            // Straight-line distance, not path length, so a path that curves away still counts as
            // near once the destination is close in space.
            var remainingDistance = Vector3.Distance(navMeshAgent.destination, transform.position);
            var reachedStop = hasPath & !pathPending && remainingDistance <= navMeshAgent.stoppingDistance;

            if (reachedStop)
            {
                // Example: with stoppingDecisionTime 0.5, the agent must stay within stopping
                // distance for half a second; leaving that range resets the count.
                timePassedInProximity += Time.deltaTime;
            }
            else
            {
                timePassedInProximity = 0f;
            }

            var stuckDetected = hasPath && !pathPending && DetectStuckCondition(remainingDistance);

            // Ends on a stuck decision, on a finished wait near the destination, or when there is
            // no path and none pending. The result is Complete only for an unstuck, complete path,
            // Stuck for a stuck decision, and Failed otherwise; pathStatus is read before
            // StopMovement resets the path.
            if (stuckDetected || timePassedInProximity >= stoppingDecisionTime || (!hasPath && !pathPending))
            {
                var pathStatus = navMeshAgent.pathStatus;
                StopMovement();
                onNavigationComplete?.Invoke(!stuckDetected && pathStatus == NavMeshPathStatus.PathComplete
                    ? NavigationResult.Complete
                    : stuckDetected
                        ? NavigationResult.Stuck
                        : NavigationResult.Failed);
            }
            else if(hasPath && !pathPending)
            {
                onNavigationUpdate?.Invoke();
            }
        }

        /// <summary>
        /// Complete here means the destination was accepted, not reached; the outcome of the trip
        /// arrives later through onNavigationComplete. A rejected destination stops movement and
        /// returns NoNavMesh or Failed.
        /// </summary>
        public NavigationResult StartNavigation(Vector3 destination, float speed, LinkTraverseMode linkTraverseMode,
            int priorityDelta, int areaMask)
        {
            if (navMeshAgent != null)
            {
                NavigateCommon(speed, linkTraverseMode, priorityDelta, areaMask);

                if (navMeshAgent.SetDestination(destination))
                {
                    return NavigationResult.Complete;
                }
                
                if(!navMeshAgent.isOnNavMesh)
                {
                    Debug.LogErrorFormat("Name: {0}. Failed to set destination. Destination: {1}, Priority delta: {2}. Not on NavMesh!", name, destination, priorityDelta);
                    StopMovement();
                    return NavigationResult.NoNavMesh;
                }

                Debug.LogWarningFormat("Name: {0}. Failed to set destination. Destination: {1}, Priority delta: {2}.", name, destination, priorityDelta);
                StopMovement();
                return NavigationResult.Failed;
            }

            return NavigationResult.Failed;
        }

        public bool SamplePosition(Vector3 sourcePosition, float maxDistance, out NavMeshHit hit)
        {
            if (navMeshAgent != null)
            {
                return NavMesh.SamplePosition(sourcePosition, out hit, maxDistance, navMeshAgent.areaMask);
            }

            hit = default;
            return false;
        }

        /// <summary>
        /// Keeps the current stuck-detection and proximity state and does not enable the component.
        /// </summary>
        public bool ChangeDestination(Vector3 destination)
        {
            if (navMeshAgent != null && navMeshAgent.enabled)
            {
                return navMeshAgent.SetDestination(destination);
            }

            return false;
        }

        public void StopMovement()
        {
            if (navMeshAgent != null)
            {
                if (navMeshAgent.enabled)
                {
                    navMeshAgent.ResetPath();
                }

                // Example: an initial priority of 50 and a callback returning 10 leave 40 while
                // stopped; without a callback the initial value comes back.
                navMeshAgent.avoidancePriority = initialAvoidancePriority -
                                                 (onGetStoppedAvoidanceDelta != null
                                                     ? onGetStoppedAvoidanceDelta()
                                                     : 0);

                // Undoes any radius shrink applied while fixing a stuck state.
                if (navMeshAgent.radius != initialAgentRadius)
                {
                    navMeshAgent.radius = initialAgentRadius;
                }

                navMeshAgent.updatePosition = true;
            }

            if (linkTraverseJob != null)
            {
                StopCoroutine(linkTraverseJob);
                linkTraverseJob = null;
            }

            previousRemainingDistance = -1f;
            timePassedInProximity = timePassedInStuckDetectionState = 0f;
            enabled = false;
        }

        public void SetSpeed(float speed)
        {
            // Non-positive speeds are ignored; stuckDecisionVelocity keeps the value computed in
            // NavigateCommon.
            if (speed > Mathf.Epsilon)
            {
                navMeshAgent.speed = speed;
            }
        }

        public bool TeleportTo(Vector3 worldPosition)
        {
            if (navMeshAgent != null)
            {
                // Warp's result is returned after StopMovement has reset the path and state.
                var result = navMeshAgent.Warp(worldPosition);

                StopMovement();
                return result;
            }

            return false;
        }

        private void NavigateCommon(float speed, LinkTraverseMode linkTraverseMode, int priorityDelta, int areaMask)
        {
            if (speed > Mathf.Epsilon)
            {
                navMeshAgent.speed = speed;
            }

            this.linkTraverseMode = linkTraverseMode;
            // Manual and None both turn off the agent's own link traversal.
            navMeshAgent.autoTraverseOffMeshLink = linkTraverseMode == LinkTraverseMode.Automatic;
            // Lower avoidancePriority values are more important in Unity, so a positive delta
            // makes other agents give way to this one more.
            navMeshAgent.avoidancePriority = initialAvoidancePriority - priorityDelta;
            navMeshAgent.radius = initialAgentRadius;
            // Threshold for stuck speed: a speed of 4 with factor 0.25 treats less than 1 unit per
            // second of distance change as stuck.
            stuckDecisionVelocity = stuckDecisionVelocityFactor * navMeshAgent.speed;
            previousRemainingDistance = -1f;
            timePassedInProximity = timePassedInStuckDetectionState = 0f;
            enabled = true;

            // A zero mask keeps the agent's current area mask.
            if (areaMask != 0)
            {
                navMeshAgent.areaMask = areaMask;
            }

            navMeshAgent.enabled = true;
            navMeshAgent.updatePosition = true;
        }

        /// <summary>
        /// Returns true once enough stuck time has accumulated. Each sampling window of
        /// stuckDetectionTime compares the change in straight-line distance with
        /// stuckDecisionVelocity. Slow windows add their length to the stuck time, and faster ones
        /// subtract part of it. Any zero threshold or zero frame time turns the whole check off.
        /// </summary>
        private bool DetectStuckCondition(float remainingDistance)
        {
            var stuckDetected = false;
            var dt = Time.deltaTime;

            if (stuckDecisionVelocity > 0f && stuckDecisionTime > 0f && stuckDetectionTime > 0f &&
                dt > Mathf.Epsilon)
            {
                if (previousRemainingDistance < 0f)
                {
                    previousRemainingDistance = remainingDistance;
                    stuckDetectionTimeLeft = stuckDetectionTime;
                }
                else
                {
                    if (stuckDetectionTimeLeft > 0f)
                    {
                        stuckDetectionTimeLeft -= dt;
                    }
                    else
                    {
                        // The window's real length: the countdown overshoots below zero, so with
                        // 0.333 s and -0.02 s left this is 0.353 s.
                        var dt2 = stuckDetectionTime - stuckDetectionTimeLeft;
                        var distance = System.Math.Abs(previousRemainingDistance - remainingDistance);

                        // Example: 0.2 units of change over 0.353 s is about 0.57 per second,
                        // under a threshold of 1, so the window counts as stuck.
                        if (distance / dt2 <= stuckDecisionVelocity)
                        {
                            timePassedInStuckDetectionState += dt2;

                            if (timePassedInStuckDetectionState >= stuckDecisionTime)
                            {
                                stuckDetected = true;
                            }
                        }
                        else
                        {
                            timePassedInStuckDetectionState =
                                Mathf.Max(0f, timePassedInStuckDetectionState - dt2 * stuckDecisionTimeKnobackFactor);
                        }

                        previousRemainingDistance = remainingDistance;
                        stuckDetectionTimeLeft = stuckDetectionTime;
                    }
                }

                // Past stuckFixingTime the radius shrinks linearly, down to
                // stuckFixingMinAgentRadius of its starting value. With radius 0.5, fixing time
                // 0.5 and rate 0.75, a stuck time of 1.0 gives 0.5 × 0.625 = 0.3125, and the 0.25
                // floor is reached at 1.5.
                if (timePassedInStuckDetectionState >= stuckFixingTime)
                {
                    var agentRadius = initialAgentRadius * System.Math.Max(stuckFixingMinAgentRadius,
                        1f - (timePassedInStuckDetectionState - stuckFixingTime) *
                        stuckFixingRadiusChangeRate);

                    if (agentRadius != navMeshAgent.radius)
                    {
                        navMeshAgent.radius = agentRadius;
                    }
                }
                else
                {
                    // Below the fixing time the original radius is put back.
                    if (initialAgentRadius != navMeshAgent.radius)
                    {
                        navMeshAgent.radius = initialAgentRadius;
                    }
                }
            }

            return stuckDetected;
        }

        /// <summary>
        /// Moves the transform straight toward endPos at agent speed while the agent's own position
        /// updates are off, then completes the link. Example: a radius of 0.5 stops the move within
        /// 0.1 units.
        /// </summary>
        private System.Collections.IEnumerator TraverseLinkLinear(Vector3 endPos)
        {
            navMeshAgent.updatePosition = false;

            while (Vector3.Distance(navMeshAgent.transform.position, endPos) > navMeshAgent.radius * 0.2f)
            {
                navMeshAgent.transform.position = Vector3.MoveTowards(navMeshAgent.transform.position,
                    endPos,
                    navMeshAgent.speed * Time.deltaTime);

                yield return null;
            }

            navMeshAgent.CompleteOffMeshLink();
            navMeshAgent.updatePosition = true;
            // Cleared so Update starts a new traversal at the next manual link.
            linkTraverseJob = null;
        }
    }
}

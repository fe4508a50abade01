// Stand-in for the Unity engine's navigation (UnityEngine.AI). There is no navmesh: an agent
// moves straight to its destination at its speed with the frame loop, so movement completes.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
    }

    public struct OffMeshLinkData
    {
        public bool valid { get; set; }
        public Vector3 endPos { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Every point is on the (flat, unbounded) navmesh.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshObstacle : Behaviour { }

    public class NavMeshAgent : Behaviour
    {
        private Vector3 destinationValue;

        /// <summary>NavigationController sets speed (the actor's movement speed), priority, link mode and
        /// updatePosition before every walk; the radius it keeps is the 0.4 CharacterActor's thresholds are written for.</summary>
        public float speed { get; set; }
        public float radius { get; set; } = 0.4f;
        public float baseOffset { get; set; }
        public float stoppingDistance { get; set; }
        public int avoidancePriority { get; set; }
        public int areaMask { get; set; }
        public bool autoTraverseOffMeshLink { get; set; }
        public bool updatePosition { get; set; }
        public bool updateRotation { get; set; }
        public bool updateUpAxis { get; set; }
        public bool isStopped { get; set; }
        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
        public bool isOnOffMeshLink => false;
        public bool pathPending => false;
        public bool hasPath { get; private set; }
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public OffMeshLinkData currentOffMeshLinkData => default;
        public Vector3 velocity { get; set; }
        public Vector3 destination { get => destinationValue; set => SetDestination(value); }

        /// <summary>A destination the agent already stands on (equal within Vector3's tolerance, as the same point
        /// recomputed with float rounding is) leaves no path to walk, so the walk ends at once as complete.</summary>
        public bool SetDestination(Vector3 target)
        {
            destinationValue = target;
            hasPath = target != transform.position;
            return true;
        }

        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; ResetPath(); return true; }
        public void CompleteOffMeshLink() { }
        /// <summary>With no navmesh the path is a straight line, so the next corner is the destination.</summary>
        public Vector3 steeringTarget => hasPath ? destinationValue : transform.position;

        private void Update()
        {
            if (!hasPath || isStopped) { velocity = Vector3.zero; return; }
            var position = transform.position;
            var next = Vector3.MoveTowards(position, destinationValue, speed * Time.deltaTime);
            velocity = Time.deltaTime > 0 ? (next - position) / Time.deltaTime : Vector3.zero;
            if (updatePosition) transform.position = next;
            if (Vector3.Distance(next, destinationValue) <= Mathf.Max(stoppingDistance, 0.001f)) velocity = Vector3.zero;
        }
    }
}

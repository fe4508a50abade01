/*
 * Tracks which route an object follows and which two waypoints it is travelling between. The shown
 * code moves the object only to place it at a route's start, so callers read previousWaypoint and
 * targetWaypoint and call SetNextTargetWaypoint on arrival. When either waypoint of the current
 * leg moves, Update inserts a temporary fixup leg to the nearest point of the moved leg and flags
 * it to the Animator. The next SetNextTargetWaypoint call drops that fixup leg.
 */
using System;
using GalraLio.InspectorHelpers;
using UnityEngine;

namespace GalraLio.MyGym.View.WaypointsWalker {
    
    [AddComponentMenu("Kingdom/View/Waypoints Walker/Waypoints Walker")]
	[DisallowMultipleComponent]
	public class WaypointsWalker : MonoBehaviour {

		public enum RouteSwitchMode {
			Next = 0,
			Random = 1
		}
		
		#region Fields
		
		/// <summary>
		/// The value -1 means nothing is selected yet; Start makes the first selection.
		/// </summary>
		private int currentRoute_ = -1;
		private int previousWaypointIndex_ = -1;
		private int targetWaypointIndex_ = -1;

		[ReorderableList]
		public WaypointsRouteDefinition[] routes;

		public RouteSwitchMode routeSwitchMode;

		public float waypointProximityDistance = 0.1f;
		
		public bool setToStartWaypoint = true;

		[ReorderableList]
		public MovementSpeeds[] movementSpeeds;

		public string fixupRouteParameterName;
		
		/// <summary>
		/// When set, these replace the route's pair in previousWaypoint and targetWaypoint until
		/// SetNextTargetWaypoint clears them.
		/// </summary>
		private Waypoint fixupPreviousWaypoint;
		private Waypoint fixupTargetWaypoint;
		/// <summary>
		/// This stays 0 when no parameter name is given, which turns off the Animator updates.
		/// </summary>
		private int fixupRouteParameterId;

		private Animator animator;

		#endregion


		#region Properties
		
		public int currentRoute { get { return currentRoute_; } }
		public int previousWaypointIndex { get { return previousWaypointIndex_; } }
		public int targetWaypointIndex { get { return targetWaypointIndex_; } }

		public Waypoint previousWaypoint {
			get {
				if (fixupPreviousWaypoint != null) {
					return fixupPreviousWaypoint;
				}

				if (currentRoute_ < 0 || previousWaypointIndex_ < 0) {
					return null;
				}
				
				return routes[currentRoute_].waypointsList[previousWaypointIndex_];
			}
		}
		
		public Waypoint targetWaypoint {
			get {
                
				if (fixupTargetWaypoint != null) {
					return fixupTargetWaypoint;
				}

                if (currentRoute_ < 0 || targetWaypointIndex_ < 0) {
                    return null;
                }
				
				return routes[currentRoute_].waypointsList[targetWaypointIndex_];
			}
		}
		
		#endregion

		#region Internal Methods
		
		private void Awake() {
			if (fixupRouteParameterName != null && fixupRouteParameterName != string.Empty) {
				fixupRouteParameterId = Animator.StringToHash(fixupRouteParameterName);
			}
			animator = this.GetComponent<Animator>();
		}
		
		private void Start() {
			// Starting from -1, Next mode picks route 0 and Random mode picks any route, so the
			// first selection always sets the indexes.
			if (routes.Length != 0) {
				SelectNextRoute();
				
				if (previousWaypointIndex_ >= 0 && targetWaypointIndex_ >= 0 &&
					currentRoute_ >= 0 &&
					routes[currentRoute_].waypointsList.Length > 1 &&
					setToStartWaypoint) {
					SetToStartWaypoint();
				}
			}
		}
		
		private void Update() {
			if (currentRoute_ >= 0 && previousWaypointIndex_ >= 0 && targetWaypointIndex_ >= 0)
			if (routes != null && routes.Length != 0) {
				var route = routes[currentRoute_];
				
				if (route != null) {
					var prevWaypoint = route.waypointsList[previousWaypointIndex_];
					var targWaypoint = route.waypointsList[targetWaypointIndex_];

					// Transform.hasChanged stays true after any change until it is cleared, so
					// this runs once after either end of the current leg moves.
					if (prevWaypoint != null && targWaypoint != null &&
					    (prevWaypoint.transform != null && prevWaypoint.transform.hasChanged ||
					     targWaypoint.transform != null && targWaypoint.transform.hasChanged))
					{
						if (Vector3.Distance(targWaypoint.position, this.transform.position) > Mathf.Epsilon)
						{
						    Vector3 currPosition = this.transform.position;
						    
						    Vector3 closestPoint = FindClosestPointOnLine(prevWaypoint.position, targWaypoint.position, currPosition);
						    Vector3 lineToPointDirection = closestPoint - currPosition;
						    // There is no fixup when the object already lies on the moved leg,
						    // since there is no direction to face.
						    if (lineToPointDirection != Vector3.zero && lineToPointDirection.sqrMagnitude > Mathf.Epsilon)
						    {
						        // The fixup leg starts where the object stands and ends at the
						        // nearest point of the moved leg, facing that point. Each end
						        // keeps the rotation speed of its original waypoint.
						        fixupPreviousWaypoint = new Waypoint(currPosition, transform.rotation);
						        fixupPreviousWaypoint.rotationSpeed = prevWaypoint.rotationSpeed;
								fixupTargetWaypoint = new Waypoint(closestPoint, Quaternion.LookRotation(lineToPointDirection.normalized)); 
								fixupTargetWaypoint.rotationSpeed = targWaypoint.rotationSpeed;
								if (animator != null && fixupRouteParameterId != 0) {
							        animator.SetInteger(fixupRouteParameterId, 1);
						        }
						    }
						}
						
						// Clearing every flag on the route stops one move from triggering again in
						// the next frame.
						foreach (var waypoint in routes[currentRoute_].waypointsList) {
							if (waypoint.transform != null) {
								waypoint.transform.hasChanged = false;
							}
						}
					}
				}
			}
		}

        public void SetNextTargetWaypoint()
        {
			if (currentRoute_ >= 0) {
			
				// Finishing a fixup leg returns to the route's original leg without advancing it.
				if (fixupPreviousWaypoint != null || fixupTargetWaypoint != null) {
					fixupPreviousWaypoint = null;
					fixupTargetWaypoint = null;
					
					if (animator != null && fixupRouteParameterId != 0) {
						animator.SetInteger(fixupRouteParameterId, 0);
					}
				} else {
			        
					// With a single route, a finished route wraps around: for three waypoints the
					// legs go (0,1), (1,2), (2,0), then (0,1). With several routes the route
					// switches instead. If Random mode picks the current route, nothing changes
					// and the next call tries again.
					bool routeFinished = (targetWaypointIndex_ >= routes[currentRoute_].waypointsList.Length - 1);
				
					if (routeFinished && routes.Length > 1) {
						if (SelectNextRoute() && setToStartWaypoint) {
							SetToStartWaypoint();
						}	
					} else {
						previousWaypointIndex_ = targetWaypointIndex_;
						targetWaypointIndex_ = routeFinished ? 0 : targetWaypointIndex_ + 1;
					}
				}
			}
        }

		/// <summary>
		/// Returns whether the route index changed. Only then are the indexes reset to the new
		/// route's first leg; for example, Next mode on route 2 of 3 moves to route 0.
		/// </summary>
		private bool SelectNextRoute() {
            var currentRoute = currentRoute_;
            
			switch (routeSwitchMode) {
				case RouteSwitchMode.Next:
					currentRoute_ = currentRoute_ >= routes.Length - 1 ? 0 : currentRoute_ + 1;
				break;
				
				case RouteSwitchMode.Random:
					currentRoute_ = UnityEngine.Random.Range(0, routes.Length);
				break;
			}

            if (currentRoute_ != currentRoute)
			{
				if (routes[currentRoute_].waypointsList.Length > 1) {
                    previousWaypointIndex_ = 0;
                    targetWaypointIndex_ = 1;
                } else {
                    previousWaypointIndex_ = 0;
                    // A one-point route targets its only point.
                    targetWaypointIndex_ = 0;
                }

			    return true;
			}

		    return false;
		}

		/// <summary>
		/// Puts the object on the leg's first waypoint with the target waypoint's rotation. It also
		/// clears the waypoints' hasChanged flags so that earlier edits to them don't set off a
		/// fixup.
		/// </summary>
		private void SetToStartWaypoint() {
			this.transform.position = routes[currentRoute_].waypointsList[previousWaypointIndex_].position;
			this.transform.rotation = routes[currentRoute_].waypointsList[targetWaypointIndex_].rotation;
			foreach (var waypoint in routes[currentRoute_].waypointsList) {
				if (waypoint.transform != null) {
					waypoint.transform.hasChanged = false;
				}
			}
		}

		#endregion

		#region Math Utils

		/// <summary>
		/// Projects vPoint onto the segment from vA to vB and clamps the result to the ends. For A
		/// (0,0,0), B (10,0,0) and P (3,4,0), t is 3 and the result is (3,0,0), while P (-2,1,0)
		/// gives A. When A equals B the direction is zero, so t is 0 and A is returned.
		/// </summary>
		private static Vector3 FindClosestPointOnLine(Vector3 vA, Vector3 vB, Vector3 vPoint) {
			var vVector1 = vPoint - vA;
			var vVector2 = (vB - vA).normalized;
			float d = Vector3.Distance(vA, vB);
			float t = Vector3.Dot(vVector2, vVector1);
		
			if (t <= 0) { return vA; }
			if (t >= d) { return vB; }
		
			var vVector3 = vVector2 * t;
			var vClosestPoint = vA + vVector3;
			return vClosestPoint;
		}
		
		#endregion
	}
}

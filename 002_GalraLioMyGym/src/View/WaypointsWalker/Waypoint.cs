/*
 * Describes one point of a walker route. The point is either a scene Transform, whose live
 * position and rotation are read on every access, or a fixed position and rotation passed to the
 * constructor. Each point also carries a rotation speed, a speed multiplier, a switch mode and a
 * signal flag.
 */
using System;
using UnityEngine;

namespace GalraLio.MyGym.View.WaypointsWalker {

    [Serializable]
    public class Waypoint {
        public enum MovementSwitchMode {
            Jump = 0,
       		Interpolate = 1
        };
        
        public Transform transform;
		
		public bool atWaypointSignal;

		public float rotationSpeed;

		public float movementSpeedMultiplier;
		
        #region Private Fields

		public MovementSwitchMode movementSwitchMode;

        private Vector3 position_;
        private Quaternion rotation_;
        
        #endregion
        
        public Vector3 position {
            // A null transform falls back to the stored value, which is what WaypointsWalker's
            // fixup waypoints rely on.
            get { return transform != null ? transform.position : position_; }
        }

        public Quaternion rotation {
            get { return transform != null ? transform.rotation : rotation_; }
        }

		/// <summary>
		/// Sets the defaults for new entries: rotation speed 90, multiplier 1 and the Jump mode.
		/// </summary>
		public Waypoint() {
			transform = null;
			position_ = Vector3.zero;
			rotation_ = Quaternion.identity;
			rotationSpeed = 90f;
			movementSpeedMultiplier = 1f;
			movementSwitchMode = MovementSwitchMode.Jump;
			atWaypointSignal = false;
		}

        public Waypoint(Vector3 customPosition, Quaternion customRotation) {
			transform = null;
			position_ = customPosition;
			rotation_ = customRotation;
			rotationSpeed = 90f;
			movementSpeedMultiplier = 1f;
			movementSwitchMode = MovementSwitchMode.Jump;
			atWaypointSignal = false;
        }

    }
}

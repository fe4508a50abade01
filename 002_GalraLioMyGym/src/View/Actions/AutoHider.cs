/*
 * Shows or hides child renderers and colliders, or a single UI Image instead, depending on which
 * side of vertical planes through the object the main camera is on. Init builds one plane per
 * angle in directions from the object's pose and collects the children. Update rebuilds the planes
 * when the pose changes, always in edit mode and optionally in play, and recomputes visibility
 * when the camera moves. SetState applies the result.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Actions {
	[AddComponentMenu("Kingdom/View/Actions/Auto Hider"), DisallowMultipleComponent, ExecuteInEditMode]
	public class AutoHider : MonoBehaviour {
		public bool recalculatePlanesOnTransformChanges;
		public float[] directions;
		public bool invert;
		public Image deactivateObject;

		Plane[] planes;
		Renderer[] renderers;
		Collider[] colliders;

		Vector3 cachedOwnPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Quaternion cachedOwnRotation = new Quaternion(0, 0, 0, -1);
		Vector3 cachedCameraPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		/// <summary>
		/// Null means no state has been applied since the last disable, which forces Update to
		/// compute and apply one.
		/// </summary>
		bool? wasVisible;

		void Start() {
			planes = null;
			if(!Init() && Application.isPlaying) {
				enabled = false;
			}
			if(Application.isPlaying) {
				SetState(!invert);
			}
		}

		void OnDisable() {
			wasVisible = null;
			if(Application.isPlaying) {
				SetState(!invert, false);
			}
		}

		void OnEnable() {
			planes = null;
			Init();
		}

		void Update() {
			bool planesChanged = false;
			if(!Application.isPlaying || recalculatePlanesOnTransformChanges) {
				if(cachedOwnPosition != transform.position || cachedOwnRotation != transform.rotation) {
					planes = null;
					if(!Init()) {
						if(Application.isPlaying) {
							enabled = false;
						}
					} else {
						planesChanged = true;
					}
				}
			}

			if(Application.isPlaying && Camera.main != null) {
				if(planes != null && planes.Length > 0 && (renderers != null || colliders != null)) {
					var cameraPosition = Camera.main.transform.position;
					// Visibility is recomputed only when nothing is cached, the camera moved or
					// the planes were rebuilt; SetState runs only when the result differs from the
					// cached one.
					if(wasVisible == null || cachedCameraPosition != cameraPosition || planesChanged) {
						var isVisible = CalculateVisibility(cameraPosition);
						if(wasVisible == null || wasVisible.Value != isVisible) {
							SetState(isVisible);
							wasVisible = isVisible;
						}
						cachedCameraPosition = cameraPosition;
					}
				} else {
					enabled = false;
				}
			}
		}

		bool Init() {
			cachedOwnPosition = transform.position;
			cachedOwnRotation = transform.rotation;

			if(directions != null && directions.Length > 0) {
				planes = new Plane[directions.Length];
				for(int i = 0; i < directions.Length; i++) {
					// Direction 0 uses the object's local back as the normal and 90 its local
					// left, so each angle turns the plane about the up axis.
					var normal = (transform.rotation * Quaternion.AngleAxis(directions[i], Vector3.up) * Vector3.back).normalized;
					planes[i] = new Plane(normal, transform.position);
				}
				renderers = GetComponentsInChildren<Renderer>(true);
				colliders = GetComponentsInChildren<Collider>(true);
				return planes != null && planes.Length > 0 && ((renderers != null && renderers.Length > 0) || deactivateObject != null);
			}
			return false;
		}

		bool CalculateVisibility(Vector3 cameraPosition) {
			bool state = false;
			foreach(var plane in planes) {
				// GetSide is true on the normal's side, so the object counts as visible when the
				// camera is behind any plane; with direction 0, a camera in front of the object
				// sees it.
				state |= !plane.GetSide(cameraPosition);
			}
			state ^= invert;
			return state;
		}

		void SetState(bool state, bool changeColliderStates = true) {
			// An assigned image takes precedence and the method returns early, so renderers and
			// colliders are left as they are.
			if(deactivateObject != null) {
				deactivateObject.enabled = state;
				return;
			} else {
				if(renderers != null) {
					foreach(var renderer in renderers) {
						renderer.enabled = state;
					}
				}
			}
			if(colliders != null && changeColliderStates) {
				foreach(var collider in colliders) {
					collider.enabled = state;
				}
			}
		}
	}
}

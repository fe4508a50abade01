/*
 * Supplies a world position that follows a Transform while updates are allowed, and holds a
 * snapshot of it while they are not.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI {
	public class DynamicWorldPositionProvider : IWorldPositionProvider {
		public Vector3 cachedPosition;

		private Transform transform;
		private bool _allowUpdate;

		#region IWorldPositionProvider implementation

		/// <summary>
		/// Turning updates from true to false copies transform.position into cachedPosition first,
		/// so later reads return that frozen value; assigning the current value again does nothing.
		/// </summary>
		bool IWorldPositionProvider.allowUpdate {
			get { return _allowUpdate; }
			set {
				if (_allowUpdate != value) {
					if (value == false) {
						cachedPosition = transform.position;
					}
					_allowUpdate = value;
				}
			}
		}

		public bool enabled { get; set; }

		public DynamicWorldPositionProvider(Transform transform, bool enabled = true) {
			this.transform = transform;
			this.enabled = enabled;
			// Starts live, so the first reads follow the transform.
			_allowUpdate = true;
		}

		Vector3 IWorldPositionProvider.GetWorldPosition() {
			if (_allowUpdate == false) {
				return cachedPosition;
			}

			return transform.position;
		}
		#endregion
	}
}

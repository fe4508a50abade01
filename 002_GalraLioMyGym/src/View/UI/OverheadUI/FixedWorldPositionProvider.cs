/*
 * Supplies a constant world position set at construction or through the public field; allowUpdate
 * always reads true and ignores writes.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI {
	public class FixedWorldPositionProvider : IWorldPositionProvider {
		public Vector3 position;

		#region IWorldPositionProvider implementation

		bool IWorldPositionProvider.allowUpdate {
			get { return true; }
			set {  }
		}

		public bool enabled { get; set; }

		public FixedWorldPositionProvider(Vector3 pos, bool enabled = true) {
			position = pos;
			this.enabled = enabled;
		}

		Vector3 IWorldPositionProvider.GetWorldPosition() {
			return position;
		}
		#endregion
	}
}

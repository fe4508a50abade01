/*
 * Declares zoom tuning values for the inspector, and an abstract holder exposing an icon and a
 * persistence flag, with cleanup left to subclasses.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI {

	[System.Serializable]
	public class ZoomSettings {
		public float threshold;
		public float thresholdGap;
		public float minScale = 0.1f;
	}

	public abstract class OverheadIconInstanceHolder {

		public OverheadUIIcon icon { get; protected set; }

		public bool persistent { get; protected set; }

		protected OverheadIconInstanceHolder() {
			
		}

		public abstract void Cleanup();
	}
}

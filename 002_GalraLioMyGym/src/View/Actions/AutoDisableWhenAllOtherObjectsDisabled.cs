/*
 * Each LateUpdate, deactivates this game object once none of the listed other objects is active by
 * its own flag, ignoring whether their parents are active.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.Actions {
	[AddComponentMenu("Kingdom/View/Actions/Auto Disable When All Other Objects Disabled"), DisallowMultipleComponent]
	public class AutoDisableWhenAllOtherObjectsDisabled : MonoBehaviour {
		public GameObject[] otherObjects;

		void LateUpdate() {
			// True as soon as any listed object is itself active; this object is turned off only
			// while it stays false.
			bool allOthersDisbled = false;
			for(int i = 0; i < otherObjects.Length; i++) {
				if(otherObjects[i].activeSelf) {
					allOthersDisbled = true;
					break;
				}
			}
			if(otherObjects != null && !allOthersDisbled && gameObject.activeSelf) {
				gameObject.SetActive(false);
			}
		}
	}
}

/*
 * Removes its own game object on its first Update: immediately in edit mode, and with a deferred
 * destroy during play.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.Actions {
	[DisallowMultipleComponent, ExecuteInEditMode]
	internal class AutoDestroyer : MonoBehaviour {
		void Update() {
			if(Application.isEditor && !Application.isPlaying) {
				DestroyImmediate(gameObject);
			} else {
				Destroy(gameObject);
			}
		}
	}
}

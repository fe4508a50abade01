/*
 * Polls a list of key codes each frame; onKeyHeld, onKeyDown and onKeyUp each fire at most once
 * per frame when any listed key is held, pressed or released.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.Actions {
	[AddComponentMenu("Kingdom/View/Actions/Key Input Handler")]
	public class KeyInputHandler : MonoBehaviour {
		public KeyCode[] keyCodes;
		public UnityEvent onKeyHeld;
		public UnityEvent onKeyDown;
		public UnityEvent onKeyUp;

		void Start() {
			// Disables itself when every key is None or no event is assigned, so Update never
			// runs.
			if(!IsKeyListValid() || (onKeyHeld == null && onKeyDown == null && onKeyUp == null)) {
				enabled = false;
			}
		}

		void Update() {
			if(keyCodes != null && keyCodes.Length > 0) {
				if(onKeyHeld != null) {
					foreach(var keyCode in keyCodes) {
						// The break keeps several held keys from firing the event more than once
						// per frame.
						if(Input.GetKey(keyCode)) {
							onKeyHeld.Invoke();
							break;
						}
					}
				}
				if(onKeyDown != null) {
					foreach(var keyCode in keyCodes) {
						if(Input.GetKeyDown(keyCode)) {
							onKeyDown.Invoke();
							break;
						}
					}
				}
				if(onKeyUp != null) {
					foreach(var keyCode in keyCodes) {
						if(Input.GetKeyUp(keyCode)) {
							onKeyUp.Invoke();
							break;
						}
					}
				}
			}
		}

		bool IsKeyListValid() {
			if(keyCodes != null && keyCodes.Length > 0) {
				return Array.Exists(keyCodes, i => i != KeyCode.None);
			} else {
				return false;
			}
		}
	}
}

/*
 * Polls a list of virtual input buttons each frame and fires UnityEvents when any of them is held,
 * pressed or released, at most once per event kind per frame. Releasing the button named Cancel
 * also dispatches the injected cancel signal. At start, the component disables itself if no usable
 * name is listed or all three events are null.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.InspectorHelpers;

namespace GalraLio.MyGym.View.Actions {
	[AddComponentMenu("Kingdom/View/Actions/Button Input Handler")]
	public class ButtonInputHandler : strange.extensions.mediation.impl.View {

		[Inject]
		public CancelButtonPressed CancelButtonPressed { get; set; }

		[ReorderableList, Tooltip("Virtual button names to handle. See Input module for details.")]
		public string[] buttonNames;
		public UnityEvent onButtonHeld;
		public UnityEvent onButtonDown;
		public UnityEvent onButtonUp;

		protected override void Start() {
			base.Start();

			if(!IsButtonListValid() || (onButtonHeld == null && onButtonDown == null && onButtonUp == null)) {
				enabled = false;
			}
		}

		void Update() {
			if(buttonNames != null && buttonNames.Length > 0) {
				if(onButtonHeld != null) {
					foreach(var buttonName in buttonNames) {
						if(Input.GetButton(buttonName)) {
							onButtonHeld.Invoke();
							break;
						}
					}
				}
				if(onButtonDown != null) {
					foreach(var buttonName in buttonNames) {
						if(Input.GetButtonDown(buttonName)) {
							onButtonDown.Invoke();
							break;
						}
					}
				}
				if(onButtonUp != null) {
					foreach(var buttonName in buttonNames) {
						if(Input.GetButtonUp(buttonName)) {
							onButtonUp.Invoke();
							// This check is only reached when onButtonUp is assigned, so the
							// cancel signal depends on that event being non-null.
							if(buttonName == "Cancel") {
								CancelButtonPressed.Dispatch();
							}
							break;
						}
					}
				}
			}
		}

		bool IsButtonListValid() {
			if(buttonNames != null && buttonNames.Length > 0) {
				// The list is valid when at least one entry is neither null nor empty.
				return Array.Exists(buttonNames, i => i != null && i != string.Empty);
			} else {
				return false;
			}
		}
	}
}

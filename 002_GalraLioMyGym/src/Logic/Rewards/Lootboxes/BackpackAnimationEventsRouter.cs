/*
 * Turns two implicitly called parameterless methods into Action callbacks: OnBackpackOpenedEvent
 * raises OnBackOpened and ShowGlow raises OpeningStarted. Unassigned actions are skipped.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes {
	public class BackpackAnimationEventsRouter : MonoBehaviour {
		
		public Action OnBackOpened;
		public Action OpeningStarted;
		
		[UsedImplicitly]
		public void OnBackpackOpenedEvent() {
			OnBackOpened?.Invoke();
		}
		
		[UsedImplicitly]
		public void ShowGlow() {
			OpeningStarted?.Invoke();
		}
	}
}

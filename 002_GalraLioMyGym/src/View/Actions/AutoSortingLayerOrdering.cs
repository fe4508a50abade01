using GalraLio.MyGym.Logic.Rooms;
using UnityEngine;
using UnityToolbag;

namespace GalraLio.MyGym.View.Actions {
	/// <summary>
	/// Gives listed renderers consecutive sorting orders in one layer, reapplied every frame so
	/// edits take effect.
	/// </summary>
	[AddComponentMenu("Kingdom/View/Auto Sorting Layer Ordering"), DisallowMultipleComponent, ExecuteInEditMode]
	public class AutoSortingLayerOrdering : MonoBehaviour {
		[SortingLayer]
		public int sortinglLayer;
		public Renderer[] orderedRenderers;

		void OnEnable() {
			SetOrdering();
		}

		void LateUpdate() {
			SetOrdering();
		}

		void SetOrdering() {
			if(orderedRenderers != null && orderedRenderers.Length > 0) {
				// For example, instance id -7 with 3 renderers gives orders 21, 22, 23. Large ids
				// are wrapped so the orders stay within the sorting order range.
				var maxIndex = Mathf.Max(1, short.MaxValue / orderedRenderers.Length);
				var orderIndex = Mathf.Abs(gameObject.GetInstanceID() % maxIndex);
				for(int i = 0; i < orderedRenderers.Length; i++) {
					var renderer = orderedRenderers[i];
					renderer.sortingLayerID = sortinglLayer;
					renderer.sortingOrder = orderIndex * orderedRenderers.Length + i;
				}
			}
		}
	}
}

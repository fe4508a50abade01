/*
 * Shows pallet objects as storage fills. Awake hides them all, and each OnStorageUpdated call
 * shows every pallet whose threshold the capacity ratio has reached.
 */
using GalraLio.InspectorHelpers;
using UnityEngine;


namespace GalraLio.MyGym.View
{
	public class StorageCityObject : MonoBehaviour
	{
		[ReorderableList]
		public PalletInfo[] pallets;
        
		private void Awake()
		{
			foreach (var pallet in pallets)
			{
				if (pallet.palletObject != null)
				{
					pallet.palletObject.SetActive(false);
				}
			}
		}
		
		public void OnStorageUpdated(float capacityRatio)
		{
			if(pallets != null)
			foreach (var pallet in pallets)
			{
				if(pallet.palletObject != null)
				{
					// Thresholds of 0.25, 0.5 and 1 with a ratio of 0.6 show the first two
					// pallets. A lower ratio later hides them again.
					pallet.palletObject.SetActive(capacityRatio >= pallet.capacityRatioToShow);
				}
			}
		}
		
		[System.Serializable]
		public struct PalletInfo
		{
			[Range(0, 1f)]
			public float capacityRatioToShow;

			public GameObject palletObject;
		}
	}	
}

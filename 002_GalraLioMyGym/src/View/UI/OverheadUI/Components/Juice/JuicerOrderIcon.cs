using System;
using GalraLio.MyGym.View.UI.Juice;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components.Juice
{
	/// <summary>
	/// Overhead order bubble of the juicer: the ordered juices with held/needed amounts (items,
	/// and the same in itemsCopy for the dragged copy), an arrow shown when the order can be
	/// filled, a drop target that fills it and a handle to drag the order, and a button that asks
	/// to send the juicer away (OnKickRequest). While the order is dragged its ingredients show on
	/// the dragged copy and the drop target is on (the presenter starts it off). There is one at a
	/// time (instance).
	/// </summary>
	public class JuicerOrderIcon : MonoBehaviour
	{
		public static JuicerOrderIcon instance { get; private set; }

		public JuicerOrderIconItem[] items = new JuicerOrderIconItem[0];
		public JuicerOrderIconItem[] itemsCopy = new JuicerOrderIconItem[0];
		public JuiceDropHandler dropHandler;
		public JuiceOrderDragHandler dragHandler;
		public GameObject arrow;
		public GameObject dragCopy;
		public Button kickButton;

		public Action OnKickRequest;

		public bool arrowOn
		{
			set
			{
				if (arrow != null)
					arrow.SetActive(value);
			}
		}

		private void Awake()
		{
			instance = this;
			if (kickButton != null)
				kickButton.onClick.AddListener(() => OnKickRequest?.Invoke());
		}

		public void OnDragBegin()
		{
			if (dragCopy != null)
				dragCopy.SetActive(true);
			if (dropHandler != null)
				dropHandler.isOn = true;
			foreach (var item in items)
				item.isOn = false;
		}

		/// <summary>Puts the first itemsCount ingredients back on the bubble.</summary>
		public void OnDragEnd(int itemsCount)
		{
			if (dragCopy != null)
				dragCopy.SetActive(false);
			if (dropHandler != null)
				dropHandler.isOn = false;
			for (var i = 0; i < items.Length; i++)
				items[i].isOn = i < itemsCount;
		}

		private void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}

		[System.Serializable]
		public class Holder : OverheadIconInstanceHolder<JuicerOrderIcon>
		{
			public Holder() { }
			public Holder(JuicerOrderIcon prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent) { }
		}
	}
}

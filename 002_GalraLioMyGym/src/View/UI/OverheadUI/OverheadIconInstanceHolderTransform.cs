using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	/// <summary>
	/// Helper class for holding and working with hidden instance of an <see cref="OverheadUIIcon"/> prefab.
	/// </summary>
	[System.Serializable]
	public class OverheadIconInstanceHolderTransform : OverheadIconInstanceHolder<Transform>
	{
		/// <summary>
		/// Parameterless constructor kept for serialization; the prefab comes from the serialized
		/// field.
		/// </summary>
		public OverheadIconInstanceHolderTransform() // Manual constructor, can be used only in runtime
        {
		}

		public OverheadIconInstanceHolderTransform(Transform prefab, MonoBehaviour owner = null, bool persistent = false)
			: base(prefab, owner, persistent) { }
	}
}

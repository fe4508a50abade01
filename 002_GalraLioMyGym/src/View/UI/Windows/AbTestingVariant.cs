/*
 * Tags a window prefab as one A/B test variant; when the default flag is set, the key reads as
 * "default" and the stored key is ignored.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
	public class AbTestingVariant : MonoBehaviour
	{
		[SerializeField, Tooltip("This window is default one"), EditorAssigned]
		private bool isDefault;

		public bool IsDefault
		{
			get { return isDefault; }
		}

		[SerializeField, Tooltip("Unique Id of this window"), EditorAssigned]
		private string key;

		public string Key
		{
			get { return IsDefault ? "default" : key; }
		}
	}
}

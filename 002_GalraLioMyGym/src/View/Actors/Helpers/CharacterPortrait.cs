using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Helpers
{
	/// <summary>
	/// A small copy of a character shown in the UI (trainer cards, person panels).
	/// </summary>
	public class CharacterPortrait : MonoBehaviour
	{
		public CharacterBodyController bodyController;
		public string materialPolicyName;

		/// <summary>
		/// Moves the portrait under holder and shows it.
		/// </summary>
		public void Show(Transform holder)
		{
			transform.SetParent(holder, false);
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}

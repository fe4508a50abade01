using UnityEngine;

namespace GalraLio.MyGym.View.UI.UnlockWindow
{
	/// <summary>
	/// The three colours an amount is shown in against what the player has: not enough, neutral and
	/// enough.
	/// </summary>
	[System.Serializable]
	public class ColorTriad
	{
		public Color NotEnoughColor = Color.red;
		public Color NeutralColor = Color.white;
		public Color EnoughColor = Color.green;
	}
}

using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
	/// <summary>
	/// Overhead speech-bubble icon that shows a line of hint text.
	/// </summary>
	public class HintTextIcon : MonoBehaviour
	{
		public Text txtHint;
	}
}

using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI {
	/// <summary>
	/// The world position provider an actor's object carries (actors fetch it with GetComponent): it
	/// follows the object's transform; while updates are disallowed it returns the position captured
	/// when they were turned off. Enabled is the component's own flag.
	/// </summary>
	public class TransformWorldPositionProvider : MonoBehaviour, IWorldPositionProvider {
		private DynamicWorldPositionProvider provider;

		private IWorldPositionProvider Provider => provider ?? (provider = new DynamicWorldPositionProvider(transform));

		bool IWorldPositionProvider.allowUpdate {
			get { return Provider.allowUpdate; }
			set { Provider.allowUpdate = value; }
		}

		Vector3 IWorldPositionProvider.GetWorldPosition() {
			return Provider.GetWorldPosition();
		}
	}
}

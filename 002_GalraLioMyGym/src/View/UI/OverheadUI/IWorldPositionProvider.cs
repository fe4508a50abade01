using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	/// <summary>
	/// A world position for overhead icons, arrows and the camera; with allowUpdate off the
	/// position stays where it was.
	/// </summary>
	public interface IWorldPositionProvider
	{
		bool allowUpdate { get; set; }
		Vector3 GetWorldPosition();
	}
}

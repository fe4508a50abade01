using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	/// <summary>
	/// A world position for overhead icons, arrows and the camera; with allowUpdate off the
	/// position stays where it was; a disabled provider's icon is not shown.
	/// </summary>
	public interface IWorldPositionProvider
	{
		bool enabled { get; set; }
		bool allowUpdate { get; set; }
		Vector3 GetWorldPosition();
	}
}

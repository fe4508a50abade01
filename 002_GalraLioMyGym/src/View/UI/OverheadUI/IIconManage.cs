using System.Collections.Generic;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	/// <summary>
	/// An overhead icon as the OverheadUIManager drives it each frame: visibility, sorting layer,
	/// placement over its world point, and draw order against the other icons.
	/// </summary>
	public interface IIconManage : IComparer<IIconManage>
	{
		bool IsVisible { get; }
		int SortingLayer { get; }
		Transform Transform { get; }

		/// <summary>Places and scales the icon; false when it should not be shown this frame.</summary>
		bool UpdatePositionAndScale(Camera mainCamera, Camera canvasWorldCamera, bool forceUpdate, bool allowScale, ZoomSettings zoomSettings, Rect worldCameraRect);
	}
}

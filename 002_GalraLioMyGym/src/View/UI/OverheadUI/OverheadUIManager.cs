using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	/// <summary>
	/// Manages <see cref="OverheadUIIcon"/> object on screen surface.
	/// </summary>
	[AddComponentMenu("Kingdom/View/UI/Overhead UI/Overhead UI Manager")]
	[DisallowMultipleComponent]
	public class OverheadUIManager : MonoBehaviour
	{
		/// <summary>
		/// Manager's instance.
		/// </summary>
		public static OverheadUIManager instance { get; private set; }

		/// <summary>
		/// Settings for implementing scale effect during overhead icon update.
		/// </summary>
		[SerializeField] protected ZoomSettings zoomSettings;
		
		// Collection of icons under the manager.
		private readonly List<IIconManage> _icons = new List<IIconManage>(128);

		private Canvas _canvas;
		private Vector3 _cachedMainCameraPosition = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		private Quaternion _cachedMainCameraRotation = Quaternion.identity;
		private bool _childrenListChanged;
		private bool _forceUpdatePosition;
		private bool _defaultDisplayMode = true;
		/// <summary>
		/// List of sorting layers excluded from default behavior: 
		///  - show icons which enabled (default display mode is enabled);
		/// OR:
		///  - don't show icons which disabled (default display mode is disabled);
		/// </summary>
		private readonly List<int> _sortingLayerExceptions = new List<int>(8);
		private Comparison<IIconManage> _sorter;
		private Rect _worldCameraRect;
		private Vector2Int _screenSize;

		private void Awake()
		{
			// Only the first manager is kept; later ones destroy themselves.
			if (instance != null)
			{
				UnityEngine.Debug.LogWarningFormat("Destroying duplicate '{0}' object - only one is allowed per scene!", gameObject.name);
				
				Destroy(gameObject);
				return;
			}
			
			_canvas = GetComponent<Canvas>();

			instance = this;
		}

		private void OnDestroy()
		{
			if (_icons.Count > 0)
			{
				UnityEngine.Debug.LogFormat("Some icons are still active! Count: {0}.", _icons.Count);
			}
			if (instance == this)
				instance = null;
		}
		
		private void Update()
		{
			if (_screenSize.x != Screen.width || _screenSize.y != Screen.height)
            {
				_screenSize.x = Screen.width;
				_screenSize.y = Screen.height;
				
				UpdateWorldCameraRect();
			}
		}

		private void UpdateWorldCameraRect()
        {
			// Width and height store the top-right corner's x and y rather than sizes;
			// UpdatePosition reads them as far-edge coordinates.
			var minimumBound = canvasWorldCamera.ViewportToWorldPoint(Vector3.zero);
			var maxmimumBound = canvasWorldCamera.ViewportToWorldPoint(Vector3.one);
			_worldCameraRect = new Rect
			{
				x = minimumBound.x,
				y = minimumBound.y,
				width = maxmimumBound.x,
				height = maxmimumBound.y
			};
		}

		private void OnEnable()
		{
			// Forces a full reposition on the first LateUpdate after enabling.
			_cachedMainCameraPosition = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		}

		private void OnTransformChildrenChanged()
		{
			_childrenListChanged = true;
		}

		/// <summary>
		/// Overlay canvases have no world camera, so the main camera is used.
		/// </summary>
		private Camera canvasWorldCamera =>
			_canvas.renderMode != RenderMode.ScreenSpaceOverlay ? _canvas.worldCamera : Camera.main;

		private void LateUpdate()
		{
			if (instance == null)
				return;
			
			Camera mainCamera = Camera.main;
			
			if (mainCamera == null)
				return;

			Transform mainCameraTransform = mainCamera.transform;

			// Icons are repositioned only when the camera moved or rotated, or something forced
			// it.
			if (mainCameraTransform.position != _cachedMainCameraPosition ||
				mainCameraTransform.rotation != _cachedMainCameraRotation)
			{
				_cachedMainCameraPosition = mainCameraTransform.position;
				_cachedMainCameraRotation = mainCameraTransform.rotation;

				_forceUpdatePosition = true;
			}

			if (_childrenListChanged)
			{
				// The icon list is rebuilt only when children change, including inactive icons.
				gameObject.GetComponentsInChildren(true, _icons);
				_forceUpdatePosition = true;
				_childrenListChanged = false;
			}
			
			if (_forceUpdatePosition)
				UpdateWorldCameraRect();

			foreach (var icon in _icons)
			{
				bool isEnabled = icon.IsVisible && CheckSortingLayervisibility(icon.SortingLayer);

				if (isEnabled)
				{
					isEnabled = icon.UpdatePositionAndScale(
						mainCamera,
						canvasWorldCamera,
						_forceUpdatePosition,
						allowScale: !_sortingLayerExceptions.Contains(icon.SortingLayer),
						zoomSettings: zoomSettings,
						worldCameraRect: _worldCameraRect);
				}

				// Moves behind camera. Avoids possible flickering.
				// Also, moves out prefab with in-editor-view.
				if (!isEnabled || icon.Transform.position.z <= 0)
					icon.Transform.position = new Vector3(0, 0, -1000000);
			}

            if (_icons.Count <= 1)
				return;

            if (_sorter == null)
            {
				// Any icon can act as comparer because Compare uses only its arguments.
				_sorter = _icons[0].Compare;
			}

			// Insertion sort suits a list that is nearly sorted from the previous frame.
			_icons.InsertionSort(_sorter); // Arrange by sorting layer and custom sorter (if any).
			for (int i = 0; i < _icons.Count; ++i)
			{
				var tempTransform = _icons[i].Transform;

				if (!tempTransform.gameObject.activeSelf)
					continue;

				// The active check is required to avoid wrong order when
				// an icon has been destroyed, but it's deactivated on the next frame.

				if (tempTransform.position.z <= 0)
					continue;

				// Sets "visual order" (alternative to maintaining correct order of game-objects manually on
				// scene).
				tempTransform.SetSiblingIndex(i + 1);
			}
		}

		/// <summary>
		/// Passes default visibility for icons with "default" sorting layers.
		/// </summary>
		public void SetDefaultDisplayMode(bool defaultToShowAll)
        {
			// Layers in the exceptions list always take the opposite of this mode.
			_defaultDisplayMode = defaultToShowAll;
			_forceUpdatePosition = true;
        }

		/// <summary>
		/// Removes all sorting layers from exceptions list.
		/// </summary>
		public void ClearLayerExceptions()
        {
			_sortingLayerExceptions.Clear();
			_forceUpdatePosition = true;
        }

		/// <summary>
		/// Add sorting layer ID to exceptions list.
		/// </summary>
		public void AddSortingLayerException(int sortingLayerID)
        {
			if (!_sortingLayerExceptions.Contains(sortingLayerID))
				_sortingLayerExceptions.Add(sortingLayerID);

			_forceUpdatePosition = true;
		}

		/// <summary>
		/// Example: default mode true with layer L excepted means every layer shows except L.
		/// </summary>
		private bool CheckSortingLayervisibility(int sortingLayerID)
        {
			return !_sortingLayerExceptions.Contains(sortingLayerID) ? _defaultDisplayMode : !_defaultDisplayMode;
		}
	}
}

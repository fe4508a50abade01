/*
 * Places a world-anchored UI icon on screen when the manager asks for it. It takes a world point
 * from a position provider or the owner, projects it through the main camera and, if given, back
 * through the canvas camera, then clamps it to the screen with an edge arrow and scales it by
 * distance. Awake parents the icon under the manager. OnEnable starts an optional auto-hide timer,
 * and OnDisable stops it and clears the cached bounds and position. The comparer orders icons by
 * sorting layer, FrontIcon and depth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityToolbag;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	/// <summary>
	/// Allows moving icons across the screen's surface as a result of main camera's transformations.
	/// </summary>
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/UI/Overhead UI/Overhead UI Icon")]
	public class OverheadUIIcon : strange.extensions.mediation.impl.View, IIconManage, IComparer<IIconManage>
	{
		/// <summary>
		/// Invoked as soon as icon gets deactivated as result of hiding or auto-hiding. Unsubscribes self
		/// after.
		/// </summary>
		public Action onAutoHide;

		/// <summary>
		/// Sorting layer. Used for sorting multiple icons in one place. Don't confuse with UI sorting.
		/// </summary>
		[Header("Sorting")]
		[SortingLayer]
		public int sortingLayer;
		
		/// <summary>
		/// Used for bring isometric icons to front from other icons, without "z-index".
		/// </summary>
		public bool FrontIcon { get; set; }

		/// <summary>
		/// Excludes scale down override in global view, default true.
		/// </summary>
		public bool scaleDownInGlobalView = true;
		
		/// <summary>
		/// IIconManage implementation.
		/// </summary>
		bool IIconManage.IsVisible => IsVisible();
		int IIconManage.SortingLayer => sortingLayer;
		Transform IIconManage.Transform => transform;

		/// <summary>
		/// Optional, if provided, replaces default position from "owner" object.
		/// </summary>
		[Header("Positioning")]
		[Tooltip("WorldPositionProvider object, optional. If missing - 'owner' object will be used.")]
		public IWorldPositionProvider worldPositionProvider;

		/// <summary>
		/// Object whose position the icon follows when no world position provider is set.
		/// </summary>
		public MonoBehaviour Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}

		/// <summary>
		/// World position the icon is attached to.
		/// </summary>
		public Vector3 WorldPosition
        {
			get
            {
				if (worldPositionProvider != null)
					return worldPositionProvider.GetWorldPosition();
				// With neither a provider nor an owner this falls back to the icon's own position,
				// whereas UpdatePositionAndScale deactivates the icon in that case.
				return _owner != null ? _owner.transform.position : transform.position;
            }
        }

		/// <summary>
		/// Shift applied to screen-position of icon every frame.
		/// </summary>
		public Vector3 screenPositionShift;

		/// <summary>
		/// Set by injection and possibly null; a missing value counts as global view disabled.
		/// </summary>
		[Inject]
		public GlobalViewData GlobalViewData { get; set; }

		/// <summary>
		/// Auto-hides self (via deactivates) after this amount of time.<br/>
		/// Set to 0 for infinite display duration.
		/// </summary>
		[Header("Visibility and auto-hide settings")]
		public float autoHideDelay;
		
		/// <summary>
		/// When true and scaling is allowed, the manager's zoom settings shrink the icon with
		/// camera distance or hide it.
		/// </summary>
		public bool scaleDownInDistance;
		/// <summary>
		/// Clamps the icon inside the world camera rect, inset by the icon's own extents plus
		/// AdditionalOffset.
		/// </summary>
		public bool KeepToScreen;
		public Rect AdditionalOffset;
		public bool AllowDirectionArrow { get; set; }
		public Transform DirectionArrow { get; set; }
		public float DistanceToVisible { get; set; }
		/// <summary>
		/// Multiplier applied to the icon's scale when it is scaled down in distance.
		/// </summary>
		public float scaleRatio = 1;

		private MonoBehaviour _owner;
		private IEnumerator _autoHideJob;
		/// <summary>
		/// Starts at float.MinValue so the first update always differs from it and projects; it is
		/// reset again on disable.
		/// </summary>
		private Vector3 _cachedWorldPosition;
		/// <summary>
		/// Sorting-layer order value, refreshed in OnEnable and used by Compare.
		/// </summary>
		private int _sortingLayerIndex;
		/// <summary>
		/// The icon's extents around its pivot plus margins; an empty rect means not yet measured,
		/// which triggers UpdateBounds.
		/// </summary>
		private Rect _bounds;

		/// <summary>
		/// Orders lower layer values first, then non-front before front icons, then larger z before
		/// smaller; for example, z 5 against z 2 gives Sign(2 - 5) = -1. Later entries end up drawn
		/// on top once the manager sets sibling indices. Both arguments are cast, so only
		/// OverheadUIIcon instances can be compared.
		/// </summary>
		int IComparer<IIconManage>.Compare(IIconManage icon1, IIconManage icon2)
		{
			OverheadUIIcon overheadUIIcon1 = (OverheadUIIcon)icon1;
			OverheadUIIcon overheadUIIcon2 = (OverheadUIIcon)icon2;
			
			if (overheadUIIcon1._sortingLayerIndex != overheadUIIcon2._sortingLayerIndex)
				return Math.Sign(overheadUIIcon1._sortingLayerIndex - overheadUIIcon2._sortingLayerIndex);
			
			if (overheadUIIcon1.FrontIcon != overheadUIIcon2.FrontIcon)
				return overheadUIIcon1.FrontIcon ? 1 : -1;
			
			// Uses transform.position.z, because it's guaranteed to be correct here.
			// The icon's parent is set to the manager object.
			return Math.Sign(overheadUIIcon2.transform.position.z - overheadUIIcon1.transform.position.z);
		}

		protected override void Awake()
		{
			base.Awake();

			_cachedWorldPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			
			SetParentToManager();
		}

		protected override void Start()
		{
			base.Start();
			
			// Retries parenting in case the manager did not exist yet during Awake.
			if (transform.parent == null)
				SetParentToManager();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			
			// The layer ID is converted to its order value only here, so a changed sortingLayer
			// affects sorting after the next enable.
			_sortingLayerIndex = SortingLayer.GetLayerValueFromID(sortingLayer);

			// Stops any earlier timer so that each enable restarts the full delay.
			if (_autoHideJob != null)
			{
				StopCoroutine(_autoHideJob);
				_autoHideJob = null;
			}
			
			// No timer runs when the icon is not visible or the delay is zero or negative.
			if (IsVisible() == false || !(autoHideDelay > 0.0f))
				return;
			
			_autoHideJob = AutoHideJob(DateTime.UtcNow);
			StartCoroutine(_autoHideJob);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			_bounds = new Rect();
			_cachedWorldPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);

			if (_autoHideJob == null)
				return;
			
			StopCoroutine(_autoHideJob);
			_autoHideJob = null;
		}

		/// <summary>
		/// Returns false when the icon should be hidden this frame: no anchor, or too far or too
		/// small under distance scaling. Projection is skipped when the world point is unchanged
		/// and not forced, but scale is recomputed every call.
		/// </summary>
		bool IIconManage.UpdatePositionAndScale(Camera mainCamera, Camera canvasWorldCamera, bool forceUpdate, bool allowScale, ZoomSettings zoomSettings, Rect worldCameraRect)
		{
			var worldPos = Vector3.zero;

			if (worldPositionProvider != null)
				worldPos = worldPositionProvider.GetWorldPosition();
			else if (_owner != null)
				worldPos = _owner.transform.position;
			else
			{
				UnityEngine.Debug.LogWarningFormat("Both 'worldPositionProvider' and 'owner' objects are missing for icon '{0}', deactivating itself.", name);
				gameObject.SetActive(false);
				return false;
			}

			if (forceUpdate || worldPos != _cachedWorldPosition)
			{
				_cachedWorldPosition = worldPos;
				var position = mainCamera.WorldToScreenPoint(worldPos);

				if (screenPositionShift != Vector3.zero)
					position += screenPositionShift;

				// With a canvas camera, the screen point is converted to that camera's world
				// space, so clamping and the transform work in world units.
				if (canvasWorldCamera != null)
				{
					position = canvasWorldCamera.ScreenToWorldPoint(position);
					UpdatePosition(position, worldCameraRect);
				}
				else
                {
					UpdatePosition(position, worldCameraRect);
				}
			}

			// Global view collapses the icon to zero scale rather than reporting it hidden.
			if (allowScale && scaleDownInGlobalView && (GlobalViewData?.IsGlobalViewEnabled ?? false))
            {
				UpdateScale(Vector3.zero);
            }
			else if (allowScale && scaleDownInDistance)
			{
				var distance = (worldPos - mainCamera.transform.position).magnitude;

				// Example with threshold 10, gap 5 and scaleRatio 1: at distance 12 the scale is
				// (15 - 12) / 5 = 0.6. Beyond 15 the icon is hidden, and so is a scale at or below
				// minScale.
				if (distance > zoomSettings.threshold)
				{
					if (distance > zoomSettings.threshold + zoomSettings.thresholdGap) // Too far
						return false;

					var scale = ((zoomSettings.threshold + zoomSettings.thresholdGap - distance) / zoomSettings.thresholdGap) * scaleRatio;

					if (scale > zoomSettings.minScale)
						UpdateScale(new Vector3(scale, scale, scale));
					else
						return false;
				}
				else
				{
					UpdateScale(Vector3.one* scaleRatio);
				}
			}
			else // Not affected by scale
			{
				// Restores an icon left at zero scale, for example after global view.
				if (transform.localScale == Vector3.zero)
				{
					UpdateScale(Vector3.one);
				}
			}

			return true;
		}

		/// <summary>
		/// Measures how far the rect's bottom-left and top-right corners lie from the pivot and
		/// adds the margins. UpdatePosition uses x and y as left and bottom insets, and width and
		/// height as right and top insets.
		/// </summary>
		private void UpdateBounds()
		{
			var corners = new Vector3[4];
			transform.rectTransform().GetWorldCorners(corners);

			Vector3 offset = transform.position;

			_bounds.x = offset.x - corners[0].x + AdditionalOffset.x;
			_bounds.y = offset.y - corners[0].y + AdditionalOffset.y;
			_bounds.width = corners[2].x - offset.x + AdditionalOffset.width;
			_bounds.height = corners[2].y - offset.y + AdditionalOffset.height;
		}

		/// <summary>
		/// Visible only when this component and its object are active, and any owner and position
		/// provider are enabled. Any exception is logged, the icon is deactivated and it reports
		/// not visible.
		/// </summary>
		private bool IsVisible()
		{
			try
			{
				var result = enabled && gameObject.activeInHierarchy &&
					(_owner == null || (_owner.enabled && _owner.gameObject.activeInHierarchy)) &&
					(worldPositionProvider == null || worldPositionProvider.enabled);
				
				return result;
			}
			catch (System.Exception exception)
			{
				UnityEngine.Debug.LogErrorFormat("Got exception! Path: '{0}', Owner Path: '{1}', Exception:\n{2}", gameObject.GetScenePath(), _owner != null && _owner.gameObject != null ? _owner.gameObject.GetScenePath() : "<none>", exception);
				gameObject.SetActive(false);
				return false;
			}
		}

		/// <summary>
		/// Waits on UTC wall-clock time, so the delay is unaffected by Time.timeScale.
		/// </summary>
		private IEnumerator AutoHideJob(DateTime startupTime)
		{
			var endTime = startupTime + TimeSpan.FromSeconds(autoHideDelay);
			yield return new WaitUntil(() => DateTime.UtcNow >= endTime);

			gameObject.SetActive(false);
			
			// The handler is detached before it is invoked, so each subscription fires once, and a
			// handler that subscribes again is kept for the next hide.
			var callback = onAutoHide;
			onAutoHide = null;
			_autoHideJob = null;
			callback?.Invoke();
		}
		
		private void SetParentToManager()
		{
			var manager = OverheadUIManager.instance;

			if (manager != null)
			{
				transform.SetParent(manager.gameObject.transform, false);
			}
			else
			{
				UnityEngine.Debug.LogWarningFormat("Overhead UI manager is not present ('{0}' ({1})).", name, GetType().Name);
			}
		}

		/// <summary>
		/// screenRect holds the minimum x and y in x and y, and the maximum x and y in width and
		/// height, as the manager builds it. For example, x -10 and width 10 with insets of 1 clamp
		/// x to between -9 and 9. isEdge records that clamping moved the icon.
		/// </summary>
		private void UpdatePosition(Vector3 position, Rect screenRect = new Rect())
		{
			Vector3 nativePosition;
			nativePosition.x = position.x;
			nativePosition.y = position.y;
			nativePosition.z = position.x;

			bool isEdge = false;

			if (KeepToScreen)
            {
				if (_bounds.Equals(new Rect()))
					UpdateBounds();

				Rect bounds = new Rect();

				bounds.x = screenRect.x + _bounds.x;
				bounds.y = screenRect.y + _bounds.y;
				bounds.width = (screenRect.width - _bounds.width);
				bounds.height = (screenRect.height - _bounds.height);

				if (position.x < bounds.x)
				{
					isEdge = true;
					position.x = bounds.x;
				}
				else if (position.x > bounds.width)
				{
					isEdge = true;
					position.x = bounds.width;
				}

				if (position.y < bounds.y)
				{
					isEdge = true;
					position.y = bounds.y;
				}
				else if (position.y > bounds.height)
				{
					isEdge = true;
					position.y = bounds.height;
				}

			}

			if (AllowDirectionArrow)
            {
				if (isEdge)
				{
					// The arrow shows only when clamping moved the icon more than
					// DistanceToVisible in the plane, and it points from the clamped spot toward
					// the true one. The -90 turn makes a sprite drawn pointing up face that
					// direction.
					if (Distance(nativePosition, position) > DistanceToVisible)
					{
						DirectionArrow.gameObject.SetActive(true);

						nativePosition.x -= position.x;
						nativePosition.y -= position.y;
						nativePosition.z -= position.z;

						Vector3 direction = nativePosition.normalized;
						float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
						DirectionArrow.rotation = Quaternion.Euler(0f, 0f, angle - 90f);
					}
					else
					{
						DirectionArrow.gameObject.SetActive(false);
					}
				}
				else
				{
					DirectionArrow.gameObject.SetActive(false);
				}

			}

			if (transform.position == position)
				return;

			transform.position = position;
		}

		/// <summary>
		/// Distance in x and y only, ignoring z.
		/// </summary>
		private static double Distance(Vector3 one, Vector3 two)
		{
			return Math.Sqrt(Math.Pow(one.x - two.x, 2) + Math.Pow(one.y - two.y, 2));
		}

		private void UpdateScale(Vector3 localScale)
		{
			if (transform.localScale == localScale)
				return;

			// A new scale changes the icon's extents, so the clamp bounds are measured again.
			transform.localScale = localScale;

			if (KeepToScreen)
				UpdateBounds();
		}
	}
}

/*
 * Creates and holds one hidden instance of an icon prefab, then configures its OverheadUIIcon from
 * inspector overrides: sorting layer, distance and global-view scaling, screen clamping and an
 * optional direction arrow. The prefab constructor calls Instantiate at once, while the
 * parameterless one leaves creation to a later Instantiate call. Cleanup destroys the instance and
 * resets icon and persistent, after which Instantiate can build a new one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI
{
	public class OverheadIconInstanceHolder<IconViewT> : OverheadIconInstanceHolder where IconViewT : Component
	{
		[SerializeField, Header("Prefab settings")] public IconViewT prefab = default;
		[Header("Keep to the Screen")]
		[SerializeField] protected bool KeepToScreen = false;
		/// <summary>
		/// These rect fields are used as four margins, not as a position and size.
		/// </summary>
		[SerializeField, Tooltip("Pixels offset. X - Left, Y - Down, W - Right, H - Top")]
		protected Rect AdditionalOffset = new Rect(30f, 30f, 30f, 30f);
		[SerializeField] protected Sprite DirectionArrow;
		[SerializeField] protected Vector2 ArrowPivot = new Vector2(0.5f, 0.5f);
		[SerializeField] protected float DistanceToVisible = 30f;
		[Header("Sorting layer override")]
		[SerializeField] protected bool overrideSortingLayer = false;
		[SerializeField, UnityToolbag.SortingLayer] protected int sortingLayer = 0;
		[Header("Scale-down in distance override")]
		[SerializeField] protected bool overrideScaleDownInDistance = false;
		[SerializeField] protected bool scaleDownInDistance = true;
		[SerializeField] protected bool overrideScaleDownInGlobalView = false;
		[SerializeField] protected bool scaleDownInGlobalView = true;

		public IconViewT instance { get; private set; }

		/// <summary>
		/// Lets a holder stand in where the component is expected; it yields null before
		/// Instantiate or after Cleanup.
		/// </summary>
		public static implicit operator IconViewT(OverheadIconInstanceHolder<IconViewT> holder)
		{
			return holder.instance;
		}

		public OverheadIconInstanceHolder() // Manual constructor, can be used only in runtime
        {
		}

		public OverheadIconInstanceHolder(IconViewT prefab, MonoBehaviour owner = null, bool persistent = false)
		{
			this.prefab = prefab;

			if (prefab == null)
			{
				Debug.LogError($"{nameof(OverheadIconInstanceHolder)} prefab is null".SetColor(Color.red));
			}

			instance = null;
			icon = null;
			this.persistent = persistent;

			Instantiate(owner, persistent);
		}
		
		public void Instantiate(MonoBehaviour owner, bool persistent = true)
		{
			// Repeated calls do nothing while an instance exists, and a null prefab creates
			// nothing.
			if (prefab == null || instance != null) return;
			
			instance = UnityEngine.Object.Instantiate(prefab);
			// The prefab root must carry an OverheadUIIcon, because the configuration below
			// dereferences icon.
			icon = instance.GetComponent<OverheadUIIcon>();

			if (overrideSortingLayer)
				icon.sortingLayer = sortingLayer;
			
			if (overrideScaleDownInDistance)
				icon.scaleDownInDistance = scaleDownInDistance;
			
			if (overrideScaleDownInGlobalView)
				icon.scaleDownInGlobalView = scaleDownInGlobalView;

			if (KeepToScreen)
            {
				icon.KeepToScreen = KeepToScreen;
				icon.AdditionalOffset = AdditionalOffset;
            }

			if (DirectionArrow != null)
            {
				GameObject arrowObj = new GameObject("DirectionArrow", typeof(RectTransform));
				Image arrow = arrowObj.AddComponent<Image>();
				arrow.sprite = DirectionArrow;
				RectTransform arrowRect = arrowObj.GetComponent<RectTransform>();
				arrowRect.pivot = ArrowPivot;
				arrowRect.SetParent(icon.transform, false);
				// Index 0 makes the arrow the first child, so it is drawn behind the icon's other
				// UI children.
				arrowRect.SetSiblingIndex(0);
				icon.DirectionArrow = arrowRect;
				icon.AllowDirectionArrow = true;
				icon.DistanceToVisible = DistanceToVisible;
			}

			if (owner)
				icon.Owner = owner;

			// The instance always starts inactive, and showing it is left to callers.
			icon.gameObject.SetActive(false);

			// This defaults to true when called directly, while the constructor passes its own
			// value, which defaults to false.
			this.persistent = persistent;
		}

		public override void Cleanup()
		{
			if (instance != null)
			{
				UnityEngine.Object.Destroy(instance.gameObject);
				instance = null;
			}

			icon = null;
			persistent = false;
		}
	}
}

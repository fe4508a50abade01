/*
 * Shared tooltip panel, reachable through the static instance set in Awake. Show raises it above
 * its siblings and records a target. If the panel was inactive, Show activates it fully
 * transparent and reveals it after a delay, then optionally starts an auto-hide timer. LateUpdate
 * repositions the panel once after each Show, or every frame when dynamicMagnet is set. It places
 * the panel centred above the target in screen space, kept inside the screen margins, and converts
 * that point to an anchored position on the canvas. OnDisable cancels auto-hide and resets
 * autoHideDelay and dynamicMagnet, so these must be set again before each Show.
 */
using UnityEngine;
using System.Collections;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI {

	public class TooltipView : UIGenericMonoBehaviour {
        /// <summary>
        /// Overwritten by each Awake, so the most recently awakened tooltip is the one reached
        /// through it.
        /// </summary>
        public static TooltipView instance = null;
		
		/// <summary>
		/// x widens the target rect to the left and y widens it to the right before the tooltip is
		/// placed.
		/// </summary>
		public Vector2 magnetXMargin = Vector2.zero;
		public float screenMargin = 10;
		
		private RectTransform magnetTarget;
		private bool needUpdate;
		
		private Camera guiCamera;
		private CanvasGroup canvasGroup;
		private IEnumerator autoHideJob;
		
		private bool dynamicMagnet;

		public float delay {
            get;
            set;
		}

		public float autoHideDelay {

			get;
			set;
		}

		public string title {
			set {
				// A null title hides the title element; any other value sets the text and shows
				// it.
				if (value != null) {
					genericView.SetText ( "titleText", value );
				}
				genericView.SetActive ( "titleText", value != null );
			}
		}
		
		public string description {
			set {
				genericView.SetText ( "descriptionText", value );	
			}
		}
        
        void Awake() {
            // Needs a parent Canvas; its worldCamera is used for every screen-space conversion.
            var canvas = ((RectTransform) transform).GetComponentInParent<Canvas>();
            
            guiCamera = canvas.worldCamera;
            canvasGroup = this.GetComponent<CanvasGroup>();
            instance = this;
        }
        
        void OnDisable() {
			if (autoHideJob != null) {
				StopCoroutine(autoHideJob);
				autoHideJob = null;
			}
			autoHideDelay = 0;
            dynamicMagnet = false;
        }

        public void Hide() {
            this.gameObject.SetActive(false);
        }

		public void Show(RectTransform target, bool dynamicMagnet = false)
        {
            transform.SetAsLastSibling();
			MagnetTo (target, dynamicMagnet);
	        // A tooltip that is already active is only re-targeted; its alpha and timers are left
	        // untouched.
	        if (!this.gameObject.activeSelf) {
	            gameObject.SetActive(true);

	            canvasGroup.alpha = 0f;
	            // The auto-property starts at 0, so by default the reveal waits one frame; only a
	            // negative delay falls back to 0.5 s.
	            StartCoroutine(ShowDelayed(delay >= 0 ? delay : 0.5f));
	        }
		}

         // Пауза перед показом всплывашки
        private IEnumerator ShowDelayed(float delay) {
            if (delay > 0) {
                yield return new WaitForSeconds(delay);
            } else {
                // A zero delay still waits one frame before the panel becomes visible.
                yield return null;
            }

            canvasGroup.alpha = 1f;

            if (autoHideDelay > 0) {
                autoHideJob = AutoHideJob( autoHideDelay );
                StartCoroutine( autoHideJob );
            }
        }

		private IEnumerator AutoHideJob(float hideDelay)
		{
			yield return new WaitForSeconds( hideDelay );
            // The field is cleared before Hide, because Hide triggers OnDisable, which would
            // otherwise stop this coroutine while it is running.
            this.autoHideJob = null;
			this.Hide();
		}
		
		private void MagnetTo(RectTransform target, bool dynamicMagnet = false)
		{
			magnetTarget = target;
			needUpdate = true;
            this.dynamicMagnet = dynamicMagnet;
		}
		
		public void LateUpdate()
		{
			// needUpdate gives exactly one reposition after each MagnetTo; dynamicMagnet keeps the
			// panel following a moving target.
			if (dynamicMagnet || needUpdate)
			{
				needUpdate = false;
				UpdateMagnet();
			}
		}
		
		private Rect RectTransformToScreenSpace (RectTransform rectTransform)
		{
			// For a rect whose centre is at its local origin, center + min is the lower-left
			// corner, and doubling the vector from it to the centre gives the full size: a rect
			// from −50 to 50 gives width 100.
			Vector3 topLeft = rectTransform.TransformPoint (rectTransform.rect.center + rectTransform.rect.min);
			Vector3 bottomRight = rectTransform.TransformPoint (rectTransform.rect.center);
			
			// Position has to be caled to -1+1 order, don't use ViewportPointToSreenSpace
			Vector2 topLeftPoint = RectTransformUtility.WorldToScreenPoint ( guiCamera, topLeft );
			Vector2 bottomRightPoint = RectTransformUtility.WorldToScreenPoint ( guiCamera, bottomRight );

			return new Rect 	( 
				topLeftPoint,
				(bottomRightPoint - topLeftPoint) * 2
			);
		}
		
		private void UpdateMagnet()
		{
			Rect targetRect = RectTransformToScreenSpace(magnetTarget);
			Rect tooltipRect = RectTransformToScreenSpace((RectTransform) transform);

			targetRect.xMin -= magnetXMargin.x;
			targetRect.xMax += magnetXMargin.y;
			
			// reposition
			float newPosX = targetRect.center.x;
			// Horizontal clamp, e.g. screen 800 wide, tooltip 200, margin 10, target centre 50: 50
			// − 100 − 10 < 0, so x becomes 110.
			if (newPosX - tooltipRect.width / 2 - screenMargin  < 0)
			{
				newPosX = tooltipRect.width / 2 + screenMargin;
			}
			if (newPosX + tooltipRect.width / 2 + screenMargin > Screen.width)
			{
				newPosX = Screen.width - tooltipRect.width / 2 - screenMargin;
			}
			
			// Screen y grows upward, so this puts the tooltip's bottom on the target's top edge;
			// if its top would come within screenMargin of the screen top, it is flipped below the
			// target instead.
			float newPosY = targetRect.yMax + tooltipRect.height / 2;
			if (newPosY + tooltipRect.height / 2 + screenMargin  > Screen.height)
			{
				newPosY = targetRect.yMin - tooltipRect.height / 2;
			}
			
			Vector2 newScreenPosition = new Vector2 
			{
				x = newPosX,
				y = newPosY
			};


			SetPositionInSreenSpace((RectTransform) transform, newScreenPosition);
		}
		
		private static void SetPositionInSreenSpace (RectTransform transform, Vector2 position)
		{
			// Moves the point to be relative to the screen centre and scales it to canvas units:
			// screen 1600×900, canvas 800×450 and point (1200, 450) give (200, 0).
			Vector2 canvasScreen = ((RectTransform) transform.GetComponentInParent<Canvas>().transform).rect.size;

			position.x -= Screen.width / 2f;
			position.y -= Screen.height / 2f;

			position.x = position.x * canvasScreen.x / Screen.width;
			position.y = position.y * canvasScreen.y / Screen.height;
			
			transform.anchoredPosition = position;
		}
	}
}

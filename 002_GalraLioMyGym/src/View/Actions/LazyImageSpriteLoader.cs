/*
 * Swaps an Image's sprite for a lazily loaded one while enabled, and puts the captured original
 * back on disable, optionally unloading the resource. Loading starts in Start and again on each
 * later enable.
 */
using GalraLio.MyGym.Core.Assets;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Actions {
	public class LazyImageSpriteLoader : MonoBehaviour {
		[SerializeField]
		protected LazyLoadSprite lazyLoadSprite;

		[SerializeField]
		protected Image targetImage;

		[SerializeField]
		protected bool unloadOnDisable;

		bool wasStarted;
		Sprite originalSprite;

		void Start() {
			if(targetImage == null) {
				return;
			}

			// OnEnable runs before the first Start, so this flag keeps it from loading before
			// Start has run.
			wasStarted = true;

			TryLoad();
		}

		void OnEnable() {
			if(targetImage == null) {
				return;
			}
			if(wasStarted) {
				TryLoad();
			}
		}

		void OnDisable() {
			if(targetImage == null || !wasStarted) {
				return;
			}

			if(originalSprite != null) {
				targetImage.sprite = originalSprite;
			}

			if(unloadOnDisable) {
				lazyLoadSprite.Unload();
			}
		}

		void TryLoad() {
			if(originalSprite == null) {
				originalSprite = targetImage.sprite;
			}
			// Loads only while the image still shows the captured original, so a sprite set
			// elsewhere is not replaced.
			if(targetImage.sprite == originalSprite) {
				if(lazyLoadSprite.IsValidResource) {
					var sprite = lazyLoadSprite.Resource;
					if(sprite != null) {
						OnLoadComplete(sprite);
					} else {
						lazyLoadSprite.LoadAsync(this, OnLoadComplete);
					}
				}
			}
		}

		void OnLoadComplete(Sprite sprite) {
			// Ignores results that arrive after deactivation, so the sprite restored by OnDisable
			// stays.
			if(sprite != null && gameObject.activeInHierarchy) {
				targetImage.sprite = sprite;
			}
		}
	}
}

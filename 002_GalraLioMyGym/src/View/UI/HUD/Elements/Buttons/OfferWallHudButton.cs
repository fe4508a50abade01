/*
 * HUD button tied to one offer wall placement. It tracks availability reported by the offer wall
 * manager, is enabled only while the placement is available, and shows that placement when
 * clicked. Availability starts false until the manager reports otherwise.
 */
using GalraLio.MyGym.Core.Advertisements.Offerwall.api;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class OfferWallHudButton : HudButton
    {
        [SerializeField]
        private string placement;
        private bool _available;

        [Inject]
        public IOfferWallManager OfferWallManager { get; set; }

        protected override bool CanBeEnabled => _available;

        protected override void Start()
        {
            base.Start();
            OfferWallManager.AddListener(placement, PlacementAvailableHandler);
        }

        private void PlacementAvailableHandler(bool available)
        {
            // Repeated reports of the same value are ignored, so the HUD is asked to refresh only
            // on a real change.
            if (available == _available)
            {
                return;
            }

            _available = available;
            Hud?.RequestUpdateHUD();
        }

        protected override void OnDestroy()
        {
            OfferWallManager?.RemoveListener(placement, PlacementAvailableHandler);
            base.OnDestroy();
        }

        protected override void OnClick()
        {
            OfferWallManager.Show(placement);
        }
    }
}

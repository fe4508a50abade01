/*
 * Displays the player's fit points through an AnimatedCounter on the same object. The value is
 * pushed by FitPointsUpdated and also pulled from the profile each time the element is shown. The
 * listener is removed on destroy.
 */
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Counters
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class FitPointsHudCounter : HudElement
    {
        [Inject] public FitPointsUpdated FitPointsUpdated { get; set; }

        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        private AnimatedCounter counter;

        protected override void Awake()
        {
            base.Awake();
            // Cached in Awake so the counter exists before the subscription made in Start can
            // reach OnFitPointsUpdated.
            counter = GetComponent<AnimatedCounter>();
        }

        protected override void Start()
        {
            base.Start();
            FitPointsUpdated.AddListener(OnFitPointsUpdated);
        }

        protected override void OnElementShown(bool value)
        {
            // Pulling the current count on show keeps the counter correct even if no update has
            // been received yet.
            if (value)
                OnFitPointsUpdated(PlayerProfile.GetFitPointsCount());
        }

        protected override void OnDestroy()
        {
            FitPointsUpdated.RemoveListener(OnFitPointsUpdated);
            base.OnDestroy();
        }

        private void OnFitPointsUpdated(int value)
        {
            counter.value = value;
        }
    }

}

/*
 * Beach volleyball sign that always reports its feature as dependency-locked. Refresh therefore
 * shows the locked template, and a click opens the beach-locked window marked coming soon, with no
 * camera move.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.PlayerProfile;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    public sealed class BeachVolleyballZoneInfoProvider : UnblockableZoneInfoProvider
    {
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { private get; set; }

        protected override string ZoneNameKey => "idBeachVolleyball";

        public override bool ShouldMoveCameraManually => false;

        public override void OnSignClicked()
        {
            base.OnSignClicked();
            WindowWithOptionsRequest.Dispatch(new WindowTypes.BeachLocked(),
                new FeatureLockedWindowOptions { IsComingSoon = true });
        }

        /// <summary>
        /// This result is never Pending, so Refresh never reads the null TimedProcess below.
        /// </summary>
        protected override CanUseFeatureResult FeatureAvailable => new CanUseFeatureResult(CanUseFeatureResult.ResultType.DependencyLocked);

        protected override ITimedProcess TimedProcess => null;
    }
}

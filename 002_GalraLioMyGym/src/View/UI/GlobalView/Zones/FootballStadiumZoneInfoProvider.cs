/*
 * Football stadium sign that always reports dependency-locked. It shows the locked template, and a
 * click opens the stadium-locked window marked coming soon, with no camera move.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    public sealed class FootballStadiumZoneInfoProvider : UnblockableZoneInfoProvider
    {
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { private get; set; }

        protected override string ZoneNameKey => "idFootballStadium";

        public override bool ShouldMoveCameraManually => false;

        public override void OnSignClicked()
        {
            // The base click handler in ZoneInfoProvider is empty, so only the window request has
            // an effect.
            base.OnSignClicked();
            WindowWithOptionsRequest.Dispatch(new WindowTypes.StadiumLocked(),
                new FeatureLockedWindowOptions { IsComingSoon = true });
        }

        protected override CanUseFeatureResult FeatureAvailable => new CanUseFeatureResult(CanUseFeatureResult.ResultType.DependencyLocked);
        
        protected override ITimedProcess TimedProcess => null;
    }
}

/*
 * Tennis stadium zone sign that stays locked: FeatureAvailable is always DependencyLocked, there
 * is no timed process, and the camera is not moved manually. A click runs the base handling and
 * then requests the stadium-locked window with the coming-soon option set.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Presentation.Openers;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    public sealed class TennisStadiumZoneInfoProvider : UnblockableZoneInfoProvider
    {
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { private get; set; }

        protected override string ZoneNameKey => "idTennisStadium";

        /// <inheritdoc />
        public override bool ShouldMoveCameraManually => false;

        /// <inheritdoc />
        public override void OnSignClicked()
        {
            base.OnSignClicked();
            // A new StadiumLocked window type and a new options object are created on each click.
            WindowWithOptionsRequest.Dispatch(new StadiumLocked(), new FeatureLockedWindowOptions { IsComingSoon = true });
        }

        protected override CanUseFeatureResult FeatureAvailable => new CanUseFeatureResult(CanUseFeatureResult.ResultType.DependencyLocked);

        protected override ITimedProcess TimedProcess => null;
    }
}

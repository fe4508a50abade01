/*
 * Chooses a zone's sign from its feature-unlock state. A usable zone shows status icons and an
 * unlockable one shows the unlock template. A pending one shows a countdown if a timed process
 * exists, and anything else shows the locked template.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    public abstract class UnblockableZoneInfoProvider : ZoneInfoProvider
    {
        [Inject]
        public IPlayerProfileManager Profile { get; set; }

        protected abstract CanUseFeatureResult FeatureAvailable { get; }
        protected abstract ITimedProcess TimedProcess { get; }

        /// <summary>
        /// The camera moves only when the feature is usable. This reads FeatureAvailable again
        /// instead of reusing the result from Refresh.
        /// </summary>
        public override bool ShouldMoveCameraManually => FeatureAvailable.CanUse;

        public override void Refresh()
        {
            // Every call builds a new template object, so CurrentTemplate raises TemplateChanged
            // on each refresh even when the state is unchanged.
            var task = FeatureAvailable;
            switch (task.Type)
            {
                case CanUseFeatureResult.ResultType.CanUse:
                    ShowStatusIcons();
                    break;
                case CanUseFeatureResult.ResultType.AvailableForUnlock:
                    CurrentTemplate = new AvailableForUnlockZone();
                    break;
                case CanUseFeatureResult.ResultType.Pending:
                    var selfFinish = TimedProcess;
                    // Pending without a timed process falls back to the locked template.
                    if (selfFinish != null)
                    {
                        CurrentTemplate = new UnlockingZone(selfFinish);
                        break;
                    }

                    CurrentTemplate = new LockedZone();
                    break;
                default:
                    CurrentTemplate = new LockedZone();
                    break;
            }
        }
    }
}

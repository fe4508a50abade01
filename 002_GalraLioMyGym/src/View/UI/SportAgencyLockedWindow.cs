/*
 * Feature-locked window for the sport agency, identified by the SportAgencyLocked window type.
 */
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI
{
    public class SportAgencyLockedWindow : FeatureLockedWindow
    {
        public override WindowType Type { get { return new SportAgencyLocked(); } }
    }
}

/*
 * Fallback provider with an empty name that the sign view model holds until a real provider is
 * assigned.
 */
namespace GalraLio.MyGym.View.UI.GlobalView
{
    public class DefaultZoneInfoProvider : ZoneInfoProvider
    {
        protected override string ZoneNameKey => string.Empty;

        public override string Name => string.Empty;
    }
}

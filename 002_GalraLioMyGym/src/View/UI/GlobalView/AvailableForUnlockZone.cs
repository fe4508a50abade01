/*
 * Empty bindable sign template chosen when a zone's feature can be unlocked.
 */
namespace GalraLio.MyGym.View.UI.GlobalView
{
    [UnityWeld.Binding.Binding]
    public class AvailableForUnlockZone : ZoneSignTemplate
    {
    }
}

/*
 * Empty bindable template for a zone that is still locked.
 */
namespace GalraLio.MyGym.View.UI.GlobalView
{
    [UnityWeld.Binding.Binding]
    public class LockedZone : ZoneSignTemplate
    {
    }
}

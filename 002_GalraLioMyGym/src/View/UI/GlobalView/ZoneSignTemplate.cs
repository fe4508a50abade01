/*
 * Abstract bindable base for the templates a zone sign displays.
 */
namespace GalraLio.MyGym.View.UI.GlobalView
{
    [UnityWeld.Binding.Binding]
    public abstract class ZoneSignTemplate
    {
    }
}

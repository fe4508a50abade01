/*
 * Wall-specific subtype of the pulsing selection border that adds no behaviour.
 */
namespace GalraLio.MyGym.View.Selections
{
    public class WallSelectionBorder : SelectionBorder { }
}

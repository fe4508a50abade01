/*
 * Tree handler that shows no icon, leaves the tree still, and only logs a warning when tapped.
 */
using JetBrains.Annotations;

namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    [UsedImplicitly]
    public class TutorialNeededHandler : TreeHandler
    {
        public override void TapOnTree()
        {
            Debug.LogWarning("You need to complete tutorial first, go try this!");
        }

        public override XmasTreeIcon OverheadIconType { get { return XmasTreeIcon.NoIcon; } }
    }
}

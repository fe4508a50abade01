/*
 * List of rank achievement rows whose items are created directly under this object's own
 * transform.
 */
using GalraLio.MyGym.View.UI.Base;
namespace GalraLio.MyGym.View.UI
{
    public class RankAchievmentsViewList : UIViewList<RankAchievmentsViewListItem>
    {
        private void Awake()
        {
            this.itemsRoot = gameObject.transform;
        }
    }
}

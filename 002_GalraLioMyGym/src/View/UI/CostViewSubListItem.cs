/*
 * Cost list row; all of its behavior comes from UIBaseHintableListItem.
 */
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI
{
    public class CostViewSubListItem : UIBaseHintableListItem
    {
        
    }
}

/*
 * Trainer item list that uses its own transform as the item root and hides the "item" element on
 * Awake.
 */
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI.Trainers
{
    public class TrainersViewList : UIViewList<TrainersViewItem>
    {
        private void Awake() {
            itemsRoot = gameObject.transform;
            genericView.SetActive ("item", false);
        }
    }
}

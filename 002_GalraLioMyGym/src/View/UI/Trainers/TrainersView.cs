/*
 * Trainers window view: on Awake it runs the base setup, then takes the TrainersViewList
 * registered under the "items" alias of its generic view.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Trainers
{
    [RequireComponent(typeof(UIGenericView))]
    public class TrainersView : UIBaseView {
        public TrainersViewList list;

        public override WindowType Type => new WindowTypes.Trainers();

        protected void Awake() {
            base.Awake();
            list = genericView.GetComponent<TrainersViewList> ("items");
        }
    }
}

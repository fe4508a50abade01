using GalraLio.MyGym.CoreInteraction;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// Sends clicks on a piece of equipment to the interaction hub, with the equipment actor on
    /// the same GameObject as the clicked view.
    /// </summary>
    public class EquipmentInteractable : InteractableObject<IEquipmentActor>
    {
        protected override void Start()
        {
            base.Start();
            View = GetComponent<EquipmentActor>();
        }
    }
}

/*
 * On its first update, takes the equipment actor held in equip and sends a repair request priced
 * at zero wrenches. It can then select that equipment, and it finishes.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class RepairEquipmentStep : TutorialStep
    {
        public FsmGameObject equip;
        public bool SelectAfterRepair;

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        
        public override void OnUpdate()
        {
            base.OnUpdate();
            // equip must already hold a GameObject that has an IEquipmentActor component.
            var equipActor = equip.Value.GetComponent<IEquipmentActor>();
            var itemPrice = new ItemPrice();
            // A single Wrench resource with amount 0 makes the repair free.
            itemPrice.Resources.Add(new Resource(new Wrench(), 0));
            // The cast needs the actor's equipmentInfo to be the concrete Equipment type.
            var equipInfo = (Equipment) equipActor.equipmentInfo;
            equipInfo.RepairEquipmentRequest(itemPrice, 0, 0f, true);
            if(SelectAfterRepair) EquipmentManager.SelectEquipmentRequest(equipInfo.id);
            Finish();
        }
    }
}

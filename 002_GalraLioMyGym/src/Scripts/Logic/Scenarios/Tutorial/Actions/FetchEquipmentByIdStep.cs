/*
 * Waits frame by frame until the scene has an equipment actor whose estate type id equals Id. When
 * one exists, it stores that actor's GameObject in equip, can request selection of the equipment,
 * and finishes the state.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FetchEquipmentByIdStep : TutorialStep
    {
        public FsmInt Id;
        public FsmGameObject equip;
        public bool SelectAfterFetch;

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        
        public override void OnUpdate()
        {
            base.OnUpdate();
            // All equipment is rescanned on every update, so the step keeps retrying until a
            // matching item's actor has been spawned.
            foreach (var equipInfo in EquipmentManager.Equipments.Values)
            {
                if (equipInfo.estateType.id == Id.Value)
                {
                    var equipActor = Presenter.equipmentInteractionProvider.GetEquipmentActor(equipInfo.id);
                    equip.Value = equipActor?.gameObject;
                    // A missing actor writes null into equip and the step does not finish, so the
                    // scan runs again next frame.
                    if (equip.Value != null)
                    {
                        if(SelectAfterFetch) EquipmentManager.SelectEquipmentRequest(equipInfo.id);
                        Finish();
                    }
                }
            }
        }
    }
}

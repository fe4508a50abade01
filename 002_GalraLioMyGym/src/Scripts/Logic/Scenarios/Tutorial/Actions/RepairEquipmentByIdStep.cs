/*
 * Repairs the first equipment whose estate type id equals Id, paying one Wrench. The step finishes
 * on its first update whether or not a match was found.
 */
using HutongGames.PlayMaker;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class RepairEquipmentByIdStep : TutorialStep
    {
        public FsmInt Id;
        public bool SelectAfterFetch = false;
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        public override void OnUpdate()
        {
            base.OnUpdate();

            foreach (var equip in EquipmentManager.Equipments.Values)
            {
                if (equip.estateType.id == Id.Value)
                {
                    var price = new ItemPrice();
                    price.Resources.Add(new Data.PlayerProfile.Resource(new Wrench(), 1));
                    equip.RepairEquipmentRequest(price, 0, 0, true);
                    Finish();
                    return;
                }
            }
            // With no matching equipment the step still finishes, so the tutorial does not wait
            // for one to appear.
            Finish();
        }
    }
}

/*
 * Finds the first equipment item whose estate type the given visitor's quest can use, and writes
 * that item's actor object into equip. The visitor comes from the character object's
 * ICharacterActor, whose person info is cast to PersonVisitor. The actor is then looked up through
 * the presenter by equipment id.
 */
using HutongGames.PlayMaker;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FetchNeededEquipmentStep : TutorialStep
    {
        public FsmGameObject character;
        public FsmGameObject equip;

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            var result = GetTargetEquip();
            equip.Value = Presenter.equipmentInteractionProvider.GetEquipmentActor(result.id).gameObject;

            Finish();
        }
        
        private Equipment GetTargetEquip()
        {
            var actor = character.Value.GetComponent<ICharacterActor>();
            var person = (PersonVisitor) actor.personInfo;
            // Takes the first match in the manager's collection order and returns null when no
            // equipment fits.
            foreach (var equipment in EquipmentManager.Equipments.Values)
            {
                if (person.visitorQuest.CanUseEquipment(equipment.estateType))
                {
                    return equipment;
                }
            }
            return null;
        }
    }
}

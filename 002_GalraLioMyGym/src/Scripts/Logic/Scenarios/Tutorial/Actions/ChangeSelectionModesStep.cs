/*
 * Applies three tutorial toggles at once: whether characters can be selected, whether equipment
 * can be selected, and whether equipment can be edited. The values go to the person and equipment
 * managers on entry and the step finishes immediately. Nothing is restored on exit, so the
 * settings hold until another step changes them.
 */
using HutongGames.PlayMaker;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ChangeSelectionModesStep : TutorialStep
    {
        public FsmBool CanSelectPersons;
        public FsmBool CanSelectEquips;
        public FsmBool CanEditEquips;

        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            PersonManager.SetCharactersSelectionMode(CanSelectPersons.Value);
            EquipmentManager.SetEquipmentSelectionMode(CanSelectEquips.Value);
            EquipmentManager.canEditEquip = CanEditEquips.Value;

            Finish();
        }
    }
}

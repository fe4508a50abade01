/*
 * Clears the current equipment selection through the equipment manager, if anything is selected,
 * and then finishes at once.
 */
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class DeselectEquipmentStep : TutorialStep
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            // The request is sent only when some equipment is selected. With nothing selected, the
            // step just finishes.
            if (EquipmentManager.selectedEquipmentId != (int) EquipmentData.InvalidId)
            {
                EquipmentManager.SelectEquipmentRequest((int) EquipmentData.InvalidId);
            }

            Finish();
        }
    }
}

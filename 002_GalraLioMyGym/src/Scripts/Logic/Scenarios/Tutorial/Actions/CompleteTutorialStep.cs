/*
 * On entry, marks the current tutorial complete through LogicTutorial and then turns equipment
 * editing back on in the equipment manager.
 */
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class CompleteTutorialStep : TutorialStep
    {
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }
        
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        
        public override void OnEnter()
        {
            base.OnEnter();
            // The work happens once in OnEnter, not on each update.
            LogicTutorial.CompleteCurrentTutorial();
            EquipmentManager.canEditEquip = true;
        }
    }
}

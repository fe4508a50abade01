/*
 * Tutorial step that writes the first Careerist's view GameObject to an FSM variable and finishes.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Modules.Career.Tutorials.Steps
{
    [ActionTarget(typeof(TutorialValidator), "Careerist/Fetch Careerist")]
    public class FetchCareeristStep : TutorialStep
    {
        [Inject]
        public IPersonaManager PersonaManager { get; set; }

        public FsmGameObject Result;
        
        public override void OnEnter()
        {
            base.OnEnter();
            // First throws if no Careerist exists; TrySpawnFirstCareeristStep spawns one when none
            // exists.
            var persona = PersonaManager.GetAll<Careerist>().First();
            var view = PersonaManager.GetView(persona);
            Result.Value = view.gameObject;
            Finish();
        }
    }
}

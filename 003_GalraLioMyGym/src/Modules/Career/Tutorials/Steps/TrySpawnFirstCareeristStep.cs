/*
 * Tutorial step that makes sure later steps have a Careerist: it reuses the first existing one or
 * spawns a new one in a named zone, then writes that Careerist's view GameObject to an FSM
 * variable.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;

namespace GalraLio.MyGym.Modules.Career.Tutorials.Steps
{
    [ActionTarget(typeof(TutorialValidator), "Careerist/Fetch Or Spawn Careerist")]
    public class TrySpawnFirstCareeristStep : TutorialStep
    {
        public FsmGameObject CareeristView;
        public bool SpawnEvenIfThereIsAlreadyOne;
        public string SpawnZoneName;

        [Inject]
        public IPersonaManager PersonaManager { get; set; }

        [Inject]
        public IPersonaSpawner PersonaSpawner { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            var persona = PersonaManager.GetAll<Careerist>().FirstOrDefault();
            
            // With SpawnEvenIfThereIsAlreadyOne set, a new Careerist is spawned even when one
            // exists, and the new one's view is stored instead of the existing one.
            if(persona == null || SpawnEvenIfThereIsAlreadyOne)
            {
                persona = PersonaSpawner.SpawnPersonaOfType<Careerist>(
                    new ZoneSpawnOptions {SpawnZoneName = SpawnZoneName});    
            }

            var view = PersonaManager.GetView(persona);

            CareeristView.Value = view.gameObject;
            Finish();
        }
    }
}

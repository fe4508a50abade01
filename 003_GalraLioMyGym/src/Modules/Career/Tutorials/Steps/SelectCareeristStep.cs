/*
 * Tutorial step that selects a person through the injected selector, taking it from an FSM
 * GameObject when one is set and otherwise from the first Careerist.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.Tutorials.Steps
{
    [ActionTarget(typeof(TutorialValidator), "Careerist/Select Careerist")]
    public class SelectCareeristStep : TutorialStep
    {
        public FsmGameObject Person;

        [Inject]
        public IPersonaManager PersonaManager { get; set; }

        [Inject]
        public ISelector Selector { set; get; }

        public override void OnEnter()
        {
            base.OnEnter();

            Persona persona;
            if (Person.Value != null)
            {
                // The GameObject must carry a PersonView; its Person is the one selected.
                persona = Person.Value.GetComponent<PersonView>().Person;
            }
            else
            {
                // First throws when no Careerist exists, so this branch needs one already present
                // in the gym.
                persona = PersonaManager.GetAll<Careerist>().First().Person;
            }

            Selector.Select(persona);
            Finish();
        }
    }
}

/*
 * Looks up the person behind the given character and sets that person's exercise task, if any, to
 * a zero duration on entry, then finishes. On exit it sets the task's duration to
 * DurationAfterFinish seconds, so the two calls bracket the state's lifetime.
 */
using System;
using HutongGames.PlayMaker;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class SlowDownExerciseStep : TutorialStep
    {
        public float DurationAfterFinish;
        public FsmGameObject Person;

        private Person person;
        
        [Inject]
        public IPersonManager PersonManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            var actor = Person.Value.GetComponent<ICharacterActor>();
            // The person is kept in a field so OnExit works on the same person even if Person
            // changes later.
            person = PersonManager.GetPerson(actor.id);
            var exerciseTask = person.FindTask<TaskExercise>();
            exerciseTask?.UpdateDuration(TimeSpan.Zero);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            person.FindTask<TaskExercise>()?.UpdateDuration(TimeSpan.FromSeconds(DurationAfterFinish));
        }
    }
}

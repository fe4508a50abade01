/*
 * Spawns a tutorial visitor in the fitness room, optionally with exercise objectives, and keeps
 * the state active until that visitor is idle. On entry the visitor is created, sent to the
 * tutorial lobby zone, and its actor object is written into actor; equipment editing is also
 * switched off. On update, once the person is idle, an optional never-ending task is added and the
 * step finishes.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.View.Actors;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class SpawnVisitorStep : TutorialStep
    {
        /// <summary>
        /// ExercisesIterations and ExercisesEquipTypes are parallel arrays: entry i gives the
        /// iteration goal, and the estate type whose first exercise is used.
        /// </summary>
        [ArrayEditor(VariableType.Int, "", 0, 0, 3)]
        public FsmArray ExercisesIterations;

        [ArrayEditor(VariableType.Int, "", 0, 0, 3)]
        public FsmArray ExercisesEquipTypes;
        public bool ShowVisitorCard;
        public bool ForbidWandering;

        private PersonVisitor person;

        public FsmGameObject actor;

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            var exercisesIterations = ExercisesIterations.Values;
            // Stays null when no iterations are set, and CreateVisitor then receives null.
            List<VisitorQuestObjectiveData> exercises = null;

            if (ExercisesIterations != null && exercisesIterations.Any())
            {
                exercises = new List<VisitorQuestObjectiveData>();
                for (int i = 0; i < exercisesIterations.Length; i++)
                {
                    // Example: iterations [3] with types [5] give one objective of 3 iterations on
                    // the first exercise of estate type 5.
                    exercises.Add(new VisitorQuestObjectiveData()
                    {
                        type = VisitorQuestType.Exercise,
                        iterationsGoal = (int)exercisesIterations[i],
                        exercise = DataTables.estateTypes[(int)ExercisesEquipTypes.Values[i]].exercises[0]
                    });
                }
            }

            person = PersonManager.CreateVisitor(RoomType.FitnessRoom, Person.EntranceMode.ImmediateEntranceFast, "visitor_spawn_tutorial", exercises);
            person.HaveVisitorCard = ShowVisitorCard;

            EquipmentManager.canEditEquip = false;
            var zone = new ZoneDestination("visitor_lobby_tutorial");
            // The goto task, if present, is retargeted so the visitor heads for the tutorial lobby
            // zone.
            person.FindTask<TaskGoto>()?.UpdateDestination(zone);

            var obj = Object.FindObjectOfType<BasePresenter>().characterInteractionProvider.GetCharacterActorBy(person.id).gameObject;
            actor.Value = obj;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (person.state == PersonState.Idle)
            {
                if (ForbidWandering)
                {
                    // The task is always interruptable and reports Running on every update, so it
                    // never completes on its own.
                    var taskSettings = new TaskDelegate.Settings
                    {
                        isInterruptable = (Task task) => true,
                        onUpdate = (Task task, float dt) => Task.UpdateResult.Running
                    };
                    person.AddTask(new TaskDelegate(taskSettings));
                }

                Finish();
            }
        }
    }
}

/*
 * Puts a person on any free piece of equipment that can do the given exercise, or leaves them
 * waiting if none is free. At start it collects every EquipmentActor in the scene whose equipment
 * supports the exercise. It then claims the first unoccupied one: it starts the exercise there,
 * snaps the person to the point the actor returns, and plays the exercise animation. While
 * Equipment stays null, each update retries the search. The task only finishes once IsOver is set,
 * and completion then releases the actor and ends the exercise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.View.Actors;
using UnityEngine;

namespace GalraLio.MyGym.Persons.Tasks
{
    public class DoExerciseOrNothingPersonTask : PersonTask, IEquipmentTask
    {
        [Inject]
        public IDateTime DateTime { get; set; }
        
        public Exercise Exercise { get; set; }
        private Equipment Equipment { get; set; }
        public IEquipmentActor EquipmentActor { get; set; }
        public int Tier { get; set; }

        private IEnumerable<EquipmentActor> allExerciseEquip;
        private EquipmentActor notOccupiedEquip;
        
        protected override bool OnStart()
        {
            var allEquipment = UnityEngine.GameObject.FindObjectsOfType<EquipmentActor>();
            // The actor array is captured once, but the Where query is deferred, so each retry
            // reads current isOccupied values; actors created after start are not seen.
            allExerciseEquip = allEquipment.Where(actor => actor.equipmentInfo.CanDoExercise(Exercise));

            return FindEmptyEquipAndStartExercise();
        }

        private bool FindEmptyEquipAndStartExercise()
        {
            notOccupiedEquip = allExerciseEquip.FirstOrDefault(actor => actor.equipmentInfo.isOccupied == false);
            // Returning true still lets the task start; OnUpdate keeps retrying while Equipment is
            // null.
            if (notOccupiedEquip == null)
                return true;

            EquipmentActor = notOccupiedEquip;
            Equipment = (Equipment) EquipmentActor.equipmentInfo;
            Equipment.SchedulePendingExercise(false);
            Equipment.StartPendingExercise(PersonData.NewPersonaId, Exercise, speed: 1.0f);
            
            var navPoint = EquipmentActor.StartUsingEquipment(PersonView.transform, Tier);
            PersonView.NavigationController.StopMovement();
            // The agent is turned off before the transform is written so it does not move the
            // person away from the equipment point.
            PersonView.NavMeshAgent.enabled = false;
            PersonView.BodyController.SetAnimation(nameof(AnimationState.Equipment), Exercise.characterAnimation);
            PersonView.transform.position = navPoint.position;
            PersonView.transform.rotation = navPoint.rotation;

            return true;
        }

        protected override void OnComplete()
        {
            // Null-conditional because no free equipment may ever have been found.
            EquipmentActor?.StopUsingEquipment();
            EquipmentActor = null;
            Equipment?.EndExercise();
            Equipment = null;
            
            base.OnComplete();
        }

        public override UpdateResult OnUpdate(float dt)
        {
            // IsOver is the only way this task ends; nothing here sets it.
            if (!IsOver)
            {
                if (Equipment == null)
                {
                    FindEmptyEquipAndStartExercise();
                }

                return UpdateResult.Running;
            }

            return UpdateResult.Complete;
        }

        public bool IsOver { get; set; }
    }
}

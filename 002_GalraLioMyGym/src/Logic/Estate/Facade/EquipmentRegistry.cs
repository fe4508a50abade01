/*
 * Keeps callbacks keyed by exercise and, when an exercise completes or equipment is placed, runs
 * those whose exercise the equipment's type supports. Subscribing and unsubscribing only stage
 * changes in two pending lists. The live list is rebuilt from them at the start of each
 * notification, so changes made inside a callback apply from the next notification. Subscribing
 * can also fire the callback at once with usable equipment from EquipmentList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Info;

namespace GalraLio.MyGym.Logic.Estate.Facade
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    [StrangelyInstantiated]
    public class EquipmentRegistry : IEquipmentSubscription
    {
        /// <summary>
        /// Only read when subscribing with fireNowIfFree true, so it must be set before such a
        /// call.
        /// </summary>
        public IDictionary<int, Equipment> EquipmentList { get; set; }

        #region public (IEquipmentSubscription) methods

        public void ExerciseCompleted(IEquipmentInfo equip)
        {
            OnEquipmentProbablyBecomeAvailable(equip);
        }

        public void EquipmentPlaced(IEquipmentInfo equip)
        {
            OnEquipmentProbablyBecomeAvailable(equip);
        }
        
        #endregion

        #region private methods

        readonly List<(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable)>
            addedSubscribers = new List<(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable)>();

        readonly List<(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable)>
            removedSubscribers = new List<(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable)>();

        List<(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable)> subscribers =
            new List<(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable)>();

        void OnEquipmentProbablyBecomeAvailable(IEquipmentInfo equip)
        {
            // Removals apply before additions. Except and Union both drop duplicates, so
            // subscribing the same exercise and delegate twice leaves one entry. Tuples match on
            // both the exercise and delegate equality.
            subscribers = subscribers.Except(removedSubscribers).Union(addedSubscribers).ToList();
            addedSubscribers.Clear();
            removedSubscribers.Clear();
            // Callbacks run in live-list order, and the equipment's isUsable flag is not checked
            // here.
            foreach (var exerciceTuple in subscribers.Where(tuple => equip.estateType.exercises.Contains(tuple.exercise)))
            {
                exerciceTuple.toDoWhenExerciseBecomesAvailable(equip);
            }
        }

        public void SubscribeToExercise(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable,
            bool fireNowIfFree = false, int? preferableId = null)
        {
            var tuple = (exercise, toDoWhenExerciseBecomesAvailable);
            addedSubscribers.Add(tuple);
            // Undoes an unsubscribe staged since the last notification.
            removedSubscribers.Remove(tuple);
            if (!fireNowIfFree) return;
            var list = EquipmentList.Where(pair => pair.Value.isUsable)
                .Where(pair => pair.Value.estateType.exercises.Contains(exercise)).ToList();
            // The preferred id is used only if that equipment is usable and supports the exercise.
            // Otherwise the first match in dictionary order is used, and nothing fires if none
            // match.
            if (preferableId != null)
            {
                var prefered = list.Select(pair => pair.Value)
                    .FirstOrDefault(pair => pair.id == preferableId);
                if (prefered != null)
                {
                    toDoWhenExerciseBecomesAvailable(prefered);
                    return;
                }
            }

            var stillAvailable = list.Select(pair => pair.Value).FirstOrDefault();
            if (stillAvailable != null) toDoWhenExerciseBecomesAvailable(stillAvailable);
        }

        public void UnsubscribeFromExercise(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable)
        {
            var tuple = (exercise, toDoWhenExerciseBecomesAvailable);
            removedSubscribers.Add(tuple);
            addedSubscribers.Remove(tuple);
        }
        
        #endregion
    }
}

using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Info;

namespace GalraLio.MyGym.Logic.Estate.Facade
{
    /// <summary>
    /// Waiting for equipment that can do an exercise: subscribers are called when such equipment
    /// may have become free (placed, or done with an exercise).
    /// </summary>
    public interface IEquipmentSubscription
    {
        void SubscribeToExercise(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable,
            bool fireNowIfFree = false, int? preferableId = null);
        void UnsubscribeFromExercise(Exercise exercise, Action<IEquipmentInfo> toDoWhenExerciseBecomesAvailable);
        void ExerciseCompleted(IEquipmentInfo equip);
        void EquipmentPlaced(IEquipmentInfo equip);
    }
}

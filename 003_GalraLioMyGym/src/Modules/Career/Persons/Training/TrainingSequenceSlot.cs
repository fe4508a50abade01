using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Modules.Career.Persons.Training
{
	/// <summary>
	/// Слот тренировки - пустой или с реальной тренировкой (<see cref="GymExerciseTrainingSlot"/>)
	/// </summary>
	public abstract class TrainingSequenceSlot
	{		
		/// <summary>
		/// Эффект от тренировочного слота
		/// </summary>
		/// <returns></returns>
		public abstract ExerciseEffect GetEffect();
		
		/// <summary>
		/// Сколько потрачено энергии на тренированное
		/// </summary>
		public abstract int EnergyCost { get; }
		
		/// <summary>
		/// Длительность слота
		/// </summary>
		public abstract float DurationMinutes { get; }		
		
		/// <summary>
		/// Была ли успешно завершена тренировка
		/// </summary>
		public bool Complete { get; private set; }

		/// <summary>
		/// Маркировка тренировки как успешно завершенной
		/// Необходимо в случае пропуска тренировки
		/// </summary>
		public void MarkAsComplete()
		{
			// Complete is only ever set to true, never cleared.
			Complete = true;
		}

		/// <summary>
		/// Занимаемый тренажер со слота
		/// </summary>
		public virtual EstateType GetOccupiedEquipment()
		{
			// A base slot occupies no equipment; GetOccupiedEquipments filters out this null.
			return null;
		}
	}
}

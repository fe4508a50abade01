/*
 * A training sequence slot backed by one gym exercise. The constructor looks up that exercise's
 * config and throws if none exists, so energy cost, duration and effect all read that config
 * afterwards. The occupied equipment comes from the exercise itself.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Modules.Career.Config;

namespace GalraLio.MyGym.Modules.Career.Persons.Training
{
	/// <summary>
	/// Слот, имеющий эффект в виде упражнения на тренажере.
	/// </summary>
	public class GymExerciseTrainingSlot : TrainingSequenceSlot
	{
		private readonly CareerEquipConfig config;
		
		/// <summary>
		/// Тренировка, которую должен урегулировать эффект
		/// </summary>
		public Exercise Exercise { get; private set; }
		
		/// <inheritdoc />
		public override int EnergyCost => config.EnergyCost;
		
		public override float DurationMinutes => config.DurationMin;     
		

		/// <summary>
		/// ctor
		/// </summary>
		public GymExerciseTrainingSlot(Exercise exercise,
			                           ICareerEquipConfigGetter careerConfig)
		{
			Exercise = exercise;		
			config = careerConfig.GetEquipConfigFor(exercise);
			if (config == null)
			{
				throw new Exception($"No record for Exercise {Exercise} found in CareerConfig");
			}		
		}
		
		/// <inheritdoc />
		public override ExerciseEffect GetEffect()
		{
			// Only the first entry of the config's effects is used, so any further entries add
			// nothing to the sequence; an empty collection makes First throw.
			var firstEffect = config.Effects.First();
			return new ExerciseEffect(firstEffect.Key, firstEffect.Value);
		}

		/// <inheritdoc />
		public override EstateType GetOccupiedEquipment() => Exercise.equipment;

		/// <summary>
		/// Описание
		/// </summary>
		public override string ToString() => $"GymExerciseTrainingSlot: {Exercise}";
	}
}

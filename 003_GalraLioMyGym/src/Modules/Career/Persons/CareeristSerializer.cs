/*
 * Builds a careerist's save record from stat values and limits keyed by exercise type, experience
 * data and energy. For a CareerIntent busy with a single exercise or a training sequence, it also
 * adds the matching exercise record, built with the injected clock.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.Shared.Utils;

namespace GalraLio.MyGym.Modules.Career.Persons
{
	/// <inheritdoc/>
	/// <summary>
	/// Сериализует персона в CareeristSerializedData и десериализует в Careerist
	/// </summary>
	internal class CareeristSerializer : PersonSaveDataSerializer<Careerist>
	{
		[Inject] public IDateTime DateTime { get; set; }

		/// <inheritdoc />
		public override IApplicableToPersonType CreateFrom( Careerist personaType )
		{
			// ToDictionary throws if two stats share the same Type.
			var serializedData = new CareeristSerializedData
			{
				Stats = personaType.Stats.ToDictionary(stat => stat.Type, stat => stat.LeveledValue.Value),
				StatsLimits = personaType.Stats.ToDictionary(stat => stat.Type, stat => stat.LeveledValue.Limits),
				Exp = new LeveledValueData( personaType.ExpLevel.GetAllWithManual() )
			};

			var energy = new AutoRestoringValueSerialized();
			energy.CreateFrom(personaType.Energy);
			serializedData.Energy = energy;

			var intent = personaType.Person.Intent;
			// The single-exercise case is tested first, so an intent with both flags is saved only
			// as a single exercise; any other intent leaves both exercise records unset.
			switch( intent )
			{
				case CareerIntent careerIntent when careerIntent.IsDoingSingleExercise:
					var singleExercise = new SingleExerciseSerializedData();
					singleExercise.CreateFrom( careerIntent, DateTime );
					serializedData.SingleExerciseSerializedData = singleExercise;
					break;
				case CareerIntent careerIntent when careerIntent.IsDoingTrainingSequence:
					var sequence = new TrainingSequenceSerializedData();
					sequence.CreateFrom( careerIntent, DateTime );
					serializedData.TrainingSequenceSerializedData = sequence;
					break;
			}

			return serializedData;
		}
	}
}

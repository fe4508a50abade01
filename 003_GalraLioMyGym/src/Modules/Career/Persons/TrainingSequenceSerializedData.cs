using System;
using System.Linq;
using System.ComponentModel;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Modules.Career.Persons
{
    using Training;

    /// <summary>
    /// Данные о сериализованной тренировке персонажа Карьериста
    /// </summary>
    internal class TrainingSequenceSerializedData
    {
        /// <summary>
        /// ID выполняемых упражнений
        /// </summary>
        [JsonProperty("exercises")]
        public System.Collections.Generic.List<int> ExercisesIds { get; set; }
        
        /// <summary>
        /// Время установки тренировки
        /// </summary>
        [JsonProperty("time")]
        public DateTime StartedAt { get; set; }

        /// <summary>
        /// ID выполняемого упражнения на тренажере
        /// </summary>
        [JsonProperty("eqId", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(null)]
        public int? EquipId { get; set; }

        /// <summary>
        /// Создает сериализованные данные
        /// </summary>
        public void CreateFrom(CareerIntent careerIntent, IDateTime dateTime)
        {
	        // When no sequence is running, all fields are left unset.
	        if( !careerIntent.IsDoingTrainingSequence )
		        return;

            StartedAt = careerIntent.CurrentSequence.StartTime;
            // Only exercise slots are saved. Empty slots are dropped, so their positions are lost.
            ExercisesIds = careerIntent.CurrentSequence.Slots
                                       .OfType<GymExerciseTrainingSlot>()
                                       .Select(slot => slot.Exercise.id)
                                       .ToList();
            var usingEquipment = careerIntent.UseEquipmentPersonTask;
            // EquipId stays null without an equipment task. A null is left out of the JSON and
            // read back as null.
            if(usingEquipment == null)
                return;
            EquipId = usingEquipment.EquipmentInfo.id;
        }

        /// <summary>
        /// Применяет сериализованные данные к карьеристу
        /// </summary>
        public void ApplyTo(CareerIntent careerIntent)
        {
            // The saved start time, exercise ids and equipment are passed back unchanged.
            careerIntent.ContinueTrainingSequence(StartedAt, ExercisesIds, EquipId);
        }
    }
}

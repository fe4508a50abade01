/*
 * JSON record of a running single exercise, holding the equipment id, exercise id and start time
 * under short keys. CreateFrom fills it from the intent's equipment task, and ApplyTo resumes the
 * exercise from it.
 */
using System;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Modules.Career.Persons
{
    [JsonObject]
    internal class SingleExerciseSerializedData
    {
        [JsonProperty("eqId")]
        public int? EquipId { get; set; }
        
        [JsonProperty("exId")]
        public int ExerciseId { get; set; }
        
        [JsonProperty("time")]
        public DateTime StartedAt { get; set; }
        
        public void CreateFrom(CareerIntent careerIntent, IDateTime dateTime)
        {
            var useEquip = careerIntent.UseEquipmentPersonTask;
            if(useEquip == null)
                return;

            // A task with no start time is recorded as starting now.
            StartedAt = useEquip.StartedAt ?? dateTime.UtcNow;
            EquipId = useEquip.EquipmentInfo?.id;
            ExerciseId = useEquip.Exercise.id;
        }

        public void ApplyTo(CareerIntent careerIntent)
        {
            careerIntent.ContinueSingleExercise(StartedAt, EquipId, ExerciseId);
        }
    }
}

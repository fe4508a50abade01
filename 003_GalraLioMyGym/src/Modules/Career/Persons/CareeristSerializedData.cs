/*
 * Holds a careerist's saved JSON state and writes it back onto a Careerist. ApplyTo rebuilds the
 * stats from their saved limits and then sets their values, restores experience, and sets the
 * energy level before restoring the stored energy. It then resumes at most one activity: a saved
 * single exercise takes precedence, and the training sequence is applied only when none was saved.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.MyGym.Modules.Career.Persons.Reward;
using GalraLio.MyGym.Persons;
using GalraLio.Shared.Utils;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Modules.Career.Persons {
    
    /// <summary>
    /// Opt-in serialization, so only the members marked with JsonProperty are written; the injected
    /// config and clock are not.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    class CareeristSerializedData : PersonaSerializedData<Careerist> {
        [Inject] public CareerConfig CareerConfig { get; set; }
        [Inject] public IDateTime DateTime { get; set; }

        [JsonProperty("stats")]
        public Dictionary<ExerciseType, int> Stats { get; set; }
        
        [JsonProperty("statsLevels")]
        public Dictionary<ExerciseType, int[]> StatsLimits { get; set; }
        
        [JsonProperty("exp")]
        public LeveledValueData Exp { get; set; }

        [JsonProperty("energy")]
        public AutoRestoringValueSerialized Energy { get; set; }
        
        /// <summary>
        /// Omitted from the JSON when null, so a careerist with no running activity writes no
        /// exercise or sequence entry.
        /// </summary>
        [JsonProperty("exercise", DefaultValueHandling = DefaultValueHandling.Ignore)]
        internal SingleExerciseSerializedData SingleExerciseSerializedData { get; set; }
        
        [JsonProperty("sequence", DefaultValueHandling = DefaultValueHandling.Ignore)]
        internal TrainingSequenceSerializedData TrainingSequenceSerializedData { get; set; }

        public override void ApplyTo(Careerist careerist) {
            if (CareerConfig == null) {
                throw new System.NullReferenceException($"CareerConfig should be set up in {nameof(CareeristSerializedData)}");
            }
            // When Stats is present, it must hold a key for every stat type that RestoreStats
            // returns, because each value is looked up by type.
            careerist.Stats = CareerConfig.RestoreStats(StatsLimits);
            if (Stats != null) {
                foreach (var pair in careerist.Stats) {
                    pair.LeveledValue.SetValue(Stats[pair.Type], isDirectSetup: false);
                }
            }

            careerist.ExpLevel.SetExp(Exp.Value, Exp.ExpFract, Exp.Level, Exp.LevelManual);
            // The energy level is set from the restored experience level before the saved energy
            // is applied on top.
            careerist.Energy.OnLevelUp(careerist.ExpLevel.Level);
            Energy?.ApplyTo(careerist.Energy, DateTime, CareerConfig.Energy.RestoreEnergySeconds);
            SingleExerciseSerializedData?.ApplyTo(careerist.Person.Intent as CareerIntent);
            if (SingleExerciseSerializedData == null) {
                TrainingSequenceSerializedData?.ApplyTo(careerist.Person.Intent as CareerIntent);
            }
        }
    }
    
    /// <summary>
    /// Holds an experience record. The JsonConstructor builds it during deserialization, and the
    /// tuple constructor builds it from a tuple with the same four fields.
    /// </summary>
    class LeveledValueData {

        public int Value { get; set; }
        public int Level { get; set; }
        public decimal ExpFract { get; set; }
        public int LevelManual { get; set; }

        [JsonConstructor]
        public LeveledValueData(int value, decimal expFract, int level, int levelManual) {
            Value = value;
            Level = level;
            ExpFract = expFract;
            LevelManual = levelManual;
        }

        public LeveledValueData((int value, decimal expFract, int level, int levelManual) value){
            Value = value.value;
            Level = value.level;
            ExpFract = value.expFract;
            LevelManual = value.levelManual;
        }
    }
}

/*
 * Holds the career configuration sections and derives data from them. It builds starting stat
 * thresholds for a new careerist, restores stats from saved thresholds, and gives equipment energy
 * costs and durations. The non-Single equipment getters look entries up in Equips by the
 * exercise's equipment id. The Single variants ignore Equips and return fixed or exercise-derived
 * values.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Modules.Career.Persons;

namespace GalraLio.MyGym.Modules.Career.Config
{
    public class CareerConfig : IExerciseEnergyCostGetter, ICareerEquipConfigGetter
    {
        [ConfigJsonProperty(Key = "career"), UsedImplicitly] public GeneralCareerConfig General { get; set; }
        [ConfigJsonProperty(Key = "career_names"), UsedImplicitly] public CareerNamesConfig Names { get; set; }
        [ConfigJsonProperty(Key = "career_energy"), UsedImplicitly] public CareerEnergyConfig Energy { get; set; }
        [ConfigJsonProperty(Key = "career_stats"), UsedImplicitly] public CareerStatsConfig Stats { get; set; }
        [ConfigJsonProperty(Key = "career_equips"), UsedImplicitly] public CareerEquipConfigList Equips { get; set; }
        [ConfigJsonProperty(Key = "career_events"), UsedImplicitly] public CareerEventConfigList Events { get; set; }
        [ConfigJsonProperty(Key = "career_skips"), UsedImplicitly] public CareerSkipsConfig Skips { get; set; }

        public List<CareeristStat> GenerateDefaultStats()
        {
            // Example with StatsBase 100: the pool is 50, the floor is 7 (7.5 truncated) and the
            // cap is 20. The four stats start at 7 (sum 28), and random one-point increments,
            // skipped for stats already at 20, run until the sum reaches 50. The loop ends only if
            // four times the cap is at least the pool.
            var startupStatPoints = Stats.StatsBase / 2;
            var minStatValue = (int)(Stats.StatsBase * 0.075);
            var maxStatValue = (int) (Stats.StatsBase * 0.2);
            var statsValues = new[] {minStatValue, minStatValue, minStatValue, minStatValue};

            while (statsValues.Sum() < startupStatPoints)
            {
                var id = UnityEngine.Random.Range(0, statsValues.Length);
                if (statsValues[id] < maxStatValue)
                {
                    statsValues[id]++;
                }
            }
            var result = new List<CareeristStat>();

            for (var i = 0; i < statsValues.Length; i++)
            {
                // The array index becomes the stat type, so the four slots map to the first four
                // ExerciseType values.
                var id = (ExerciseType) i;
                var startupValue = statsValues[i] * 2;
                var values = new List<int> {startupValue};

                // Builds MaxStatLevel - 1 thresholds; each step is the previous step times
                // StatGrowthCoef, rounded up. Example with start 20 and coef 1.5: step 20 becomes
                // 30, giving 50, then step 30 becomes 45, giving 95.
                for (var earnedLvl = 1; earnedLvl < Stats.MaxStatLevel - 1; earnedLvl++)
                {
                    var previous = values[earnedLvl - 1];
                    var upgradeValue = (int) Mathf.CeilToInt((previous - (earnedLvl > 1 ? values[earnedLvl - 2] : 0)) * Stats.StatGrowthCoef);
                    values.Add(previous + upgradeValue);
                }

                // Endurance starts one point below its first threshold; every other stat starts at
                // zero.
                var currentValue = id == ExerciseType.Endurance ? (values[0] - 1) : 0;
                result.Add(new CareeristStat(id, currentValue, values.ToArray()));
            }

            return result;
        }

        public List<CareeristStat> RestoreStats(Dictionary<ExerciseType, int[]> statsLimits)
        {
            // With no saved thresholds, a fresh random set is generated.
            if (statsLimits == null) return GenerateDefaultStats();

            var result = new List<CareeristStat>();
            foreach (var kvp in statsLimits)
            {
                // Saved thresholds are reused as they are, but every current value restarts at 0,
                // Endurance included.
                result.Add(new CareeristStat(kvp.Key, 0, kvp.Value));
            }

            return result;
        }

        public int GetEnergyCostOf(Equipment equipment)
        {
            // List.Find returns null when no entry matches, and the next line then throws
            // NullReferenceException.
            var equipConfig = Equips.Equips.Find(config => config.Id == equipment.estateType.locNameId);
            return equipConfig.EnergyCost;
        }

        public int GetEnergyCostOfSingle(Equipment equipment)
        {
            return 1;
        }

        public CareerEquipConfig GetEquipConfigFor(Data.Exercise exercise)
        {
            // First throws InvalidOperationException when no equipment entry matches.
            var result = Equips.Equips.First(conf => conf.Id == exercise.equipment.locNameId);

            if (LocalDebugData.ShortSportsmenExercisesMode)
            {
                // A new object replaces the shared entry so the config list is left unchanged,
                // though Effects still refers to the same dictionary.
                result = new CareerEquipConfig {Id = result.Id, EnergyCost = result.EnergyCost, Effects = result.Effects, DurationMin = 0.5f};
            }

            return result;
        }

        public CareerEquipConfig GetEquipConfigForSingle(Data.Exercise exercise)
        {
            // Built from the exercise alone: cost 1, the exercise duration in minutes, and one
            // effect for the exercise's own stat type.
            return new CareerEquipConfig
            {
                Id = exercise.equipment.locNameId,
                EnergyCost = 1,
                DurationMin = (float) exercise.duration.TotalMinutes,
                Effects = new Dictionary<ExerciseType, int>
                {
                    {exercise.stats.Type, exercise.stats.Get(exercise.stats.Type)}
                }
            };
        }
    }
}

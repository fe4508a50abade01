using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportSwitchQuest
{
    /// <summary>
    /// Picks the equipment, exercises and stat kinds quests may ask for: training equipment the
    /// player's level has unlocked, with its exercises. The lists are rebuilt when the level
    /// changes.
    /// </summary>
    public class ExerciseEquipSelector
    {
        private static readonly ExerciseType[] StatTypes =
            { ExerciseType.Arms, ExerciseType.Legs, ExerciseType.Torso, ExerciseType.Cardio };

        private int availableForLevel = -1;
        private readonly List<EstateType> equipment = new List<EstateType>();
        private readonly List<Exercise> exercises = new List<Exercise>();

        public void UpdateAvailability(int level)
        {
            availableForLevel = level;
            equipment.Clear();
            exercises.Clear();
            var estateTypes = DataTables.instance.estateTypes;
            if (estateTypes == null)
            {
                return;
            }

            foreach (var estateType in estateTypes.Values.OrderBy(e => e.id))
            {
                if (estateType.itemType != EstateType.Subtype.Training || estateType.levelRequirement > level)
                {
                    continue;
                }

                var own = ExercisesOf(estateType).ToList();
                if (own.Count == 0)
                {
                    continue;
                }

                equipment.Add(estateType);
                exercises.AddRange(own);
            }
        }

        /// <summary>
        /// A stat kind that some unlocked exercise trains; any kind when none does.
        /// </summary>
        public ExerciseType GetRandomExerciseType(int level)
        {
            Prepare(level);
            var trained = StatTypes.Where(type => exercises.Any(e => e.stats != null && e.stats.Get(type) > 0)).ToList();
            return trained.Count > 0 ? RandomOf(trained) : RandomOf(StatTypes);
        }

        public Exercise GetRandomExercise(int level)
        {
            Prepare(level);
            return exercises.Count > 0 ? RandomOf(exercises) : null;
        }

        /// <summary>
        /// One of the equipment's exercises; a simple one is the lowest tier it offers.
        /// </summary>
        public Exercise GetRandomExercise(int level, EstateType estateType, bool simple)
        {
            var own = ExercisesOf(estateType).ToList();
            if (own.Count == 0)
            {
                return GetRandomExercise(level);
            }

            if (simple)
            {
                var lowestTier = own.Min(e => e.tier);
                own = own.Where(e => e.tier == lowestTier).ToList();
            }
            return RandomOf(own);
        }

        public EstateType GetRandomEquipment(int level)
        {
            Prepare(level);
            return equipment.Count > 0 ? RandomOf(equipment) : null;
        }

        /// <summary>
        /// count pieces, one per objective: simple equipment only unless complex is allowed, and
        /// those isRelevant accepts first. Pieces repeat when there are fewer than count.
        /// </summary>
        public List<EstateType> GetRandomEquipment(int level, bool allowComplex, Func<EstateType, bool> isRelevant, int count)
        {
            Prepare(level);
            var candidates = allowComplex ? equipment.ToList() : equipment.Where(e => e.IsSimple()).ToList();
            if (candidates.Count == 0)
            {
                candidates = equipment.ToList();
            }

            var relevant = isRelevant == null ? candidates : candidates.Where(isRelevant).ToList();
            if (relevant.Count > 0)
            {
                candidates = relevant;
            }

            var result = new List<EstateType>();
            if (candidates.Count == 0)
            {
                return result;
            }

            var pool = new List<EstateType>();
            while (result.Count < count)
            {
                if (pool.Count == 0)
                {
                    pool.AddRange(candidates);
                }

                var picked = RandomOf(pool);
                pool.Remove(picked);
                result.Add(picked);
            }
            return result;
        }

        private void Prepare(int level)
        {
            if (level != availableForLevel)
            {
                UpdateAvailability(level);
            }
        }

        private static IEnumerable<Exercise> ExercisesOf(EstateType estateType)
        {
            if (estateType?.exercises != null)
            {
                return estateType.exercises.Where(e => e != null);
            }

            var all = DataTables.instance.exercises;
            if (estateType?.exercisesIds == null || all == null)
            {
                return Enumerable.Empty<Exercise>();
            }

            return estateType.exercisesIds.Where(all.ContainsKey).Select(id => all[id]);
        }

        private static T RandomOf<T>(IList<T> list)
        {
            return list[Random.Range(0, list.Count)];
        }
    }
}

using System.Linq;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// Points an exercise (or an equipment, over its exercises) gives to each stat.
    /// </summary>
    public class Stats
    {
        public int arms;
        public int legs;
        public int torso;
        public int cardio;

        public struct StatValue
        {
            public ExerciseType statIndex;
            public int statValue;
        }

        /// <summary>
        /// The stat with the most points; on a tie the first in ExerciseType order.
        /// </summary>
        public ExerciseType Type => GetSorted()[0].statIndex;

        /// <summary>
        /// The main stat on a 0..4 scale against the strongest equipment; set when the tables are
        /// linked, 0 for exercise stats.
        /// </summary>
        public float MainNormalizedValue { get; set; }

        public int Get(ExerciseType type)
        {
            switch (type)
            {
                case ExerciseType.Arms: return arms;
                case ExerciseType.Legs: return legs;
                case ExerciseType.Torso: return torso;
                default: return cardio;
            }
        }

        public void Set(ExerciseType type, int value)
        {
            switch (type)
            {
                case ExerciseType.Arms: arms = value; break;
                case ExerciseType.Legs: legs = value; break;
                case ExerciseType.Torso: torso = value; break;
                default: cardio = value; break;
            }
        }

        /// <summary>
        /// All four stats, most points first (stable, so ties keep ExerciseType order).
        /// </summary>
        public StatValue[] GetSorted()
        {
            return new[] { ExerciseType.Arms, ExerciseType.Legs, ExerciseType.Torso, ExerciseType.Cardio }
                .Select(type => new StatValue { statIndex = type, statValue = Get(type) })
                .OrderByDescending(stat => stat.statValue)
                .ToArray();
        }
    }
}

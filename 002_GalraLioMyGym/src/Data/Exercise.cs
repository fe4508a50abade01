/*
 * Holds one exercise's table values: tier, icon, animations, duration, interrupt kind, stat gains
 * and coin and experience rewards, with JSON handled by ExerciseJsonConverter. The CSV loader
 * writes plain fields by column. Stat and profit columns arrive through private setters that write
 * into the nested Stats and Profit objects, so those objects must already exist when the loader
 * runs.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Serialization.Converters;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// One row of the exercises table. Saved as its id only; equipment is the estate type whose
    /// ex1..ex3 columns name this exercise, linked when the tables are filled.
    /// </summary>
    [JsonConverter(typeof(ExerciseJsonConverter))]
    public class Exercise
    {
        public enum InterruptType
        {
            None,
            ForFree,
            ForBucks,
        }

        public class Profit
        {
            public int coins;
            public int exp;
        }

        public int id;

        public string locNameId;

        public int tier;

        public int icon;

        public int characterAnimation;

        public int equipmentSubAnimation;

        public TimeSpan duration;

        public InterruptType interruptType;

        /// <summary>
        /// Not filled as one column; the arms, legs, torso and cardio setters below write into it
        /// one value at a time.
        /// </summary>
        [CSVName("")]
        public Stats stats = new Stats();

        [CSVName("")]
        public Profit profits = new Profit();

        [CSVName("")]
        public EstateType equipment;

        public Exercise()
        {
        }

        /// <summary>
        /// Copy with its own stats and profits; equipment is shared.
        /// </summary>
        public Exercise(Exercise source)
        {
            id = source.id;
            locNameId = source.locNameId;
            tier = source.tier;
            icon = source.icon;
            characterAnimation = source.characterAnimation;
            equipmentSubAnimation = source.equipmentSubAnimation;
            duration = source.duration;
            interruptType = source.interruptType;
            // Only these four stat fields are copied, so any other Stats field keeps its default
            // value in the copy.
            stats = new Stats { arms = source.stats.arms, legs = source.stats.legs, torso = source.stats.torso, cardio = source.stats.cardio };
            profits = new Profit { coins = source.profits.coins, exp = source.profits.exp };
            equipment = source.equipment;
        }

        /// <summary>
        /// The column name on each private setter lets the CSV loader send the flat arms to exp
        /// columns into the nested objects; UsedImplicitly marks them as reached through
        /// reflection.
        /// </summary>
        [CSVName("arms"), UsedImplicitly]
        private void SetArms(int value) => stats.arms = value;

        [CSVName("legs"), UsedImplicitly]
        private void SetLegs(int value) => stats.legs = value;

        [CSVName("torso"), UsedImplicitly]
        private void SetTorso(int value) => stats.torso = value;

        [CSVName("cardio"), UsedImplicitly]
        private void SetCardio(int value) => stats.cardio = value;

        [CSVName("coins"), UsedImplicitly]
        private void SetCoins(int value) => profits.coins = value;

        [CSVName("exp"), UsedImplicitly]
        private void SetExp(int value) => profits.exp = value;

        /// <summary>
        /// Prints only id and localisation id, e.g. id 5 and locNameId "ex_squat" give "id: 5,
        /// locNameId: ex_squat".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}: {3}", "id", id, "locNameId", locNameId);
        }
    }
}

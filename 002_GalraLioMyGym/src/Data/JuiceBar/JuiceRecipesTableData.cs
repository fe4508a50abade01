/*
 * One CSV recipe row with up to four ingredient type and count columns. It is turned into an
 * ingredient dictionary for lookups and into a resource-only Cost.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.DataProcessing;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.JuiceBar
{
    public class JuiceRecipesTableData
    {
        public StorableType id;
        public int level;
        public string loc_id;

        /// <summary>
        /// Looks up the localized name on every read.
        /// </summary>
        public string nameLocalized
        {
            get { return Loc.Get(loc_id); }
        }

        public int exercise_id;
        public int exercise_complete_id;
        public StorableType ingredient_1;
        public int ingredient_1_count;

        public StorableType ingredient_2;
        public int ingredient_2_count;

        public StorableType ingredient_3;
        public int ingredient_3_count;

        public StorableType ingredient_4;
        public int ingredient_4_count;

        public int reward_coins;

        public int reward_exp;

        public TimeSpan make_time;

        public TimeSpan drink_time;

        /// <summary>
        /// Null until UpdateIngredients runs after loading.
        /// </summary>
        public Dictionary<StorableType, int> ingredients { get; private set; }

        public Cost cost
        {
            get { return GetCost(); }
        }

        /// <summary>
        /// Rebuilds the dictionary from the four slots and skips counts of zero or less, so a
        /// recipe with two filled slots gets two entries.
        /// </summary>
        public void UpdateIngredients()
        {
            ingredients = new Dictionary<StorableType, int>(4);
            if (ingredient_1_count > 0)
            {
                Add(ingredient_1, ingredient_1_count);
            }

            if (ingredient_2_count > 0)
            {
                Add(ingredient_2, ingredient_2_count);
            }

            if (ingredient_3_count > 0)
            {
                Add(ingredient_3, ingredient_3_count);
            }

            if (ingredient_4_count > 0)
            {
                Add(ingredient_4, ingredient_4_count);
            }
        }

        /// <summary>
        /// A repeated type keeps its first count and logs an error. For example, slot 1 with 2 and
        /// slot 2 with 3 of the same type leave 2.
        /// </summary>
        private void Add(StorableType res, int count)
        {
            if (!ingredients.ContainsKey(res))
            {
                ingredients.Add(res, count);
                return;
            }
            GalraLio.Debug.LogError("JuiceRecipesTableData : ingredient already added, skipping..");
        }

        /// <summary>
        /// Unlike UpdateIngredients, this passes all four slots to AddResource whatever their
        /// counts, and it builds a new Cost on each read.
        /// </summary>
        private Cost GetCost()
        {
            Cost cost = new Cost {type = Cost.CostType.ResourcesOnly};
            cost.AddResource(ingredient_1, ingredient_1_count);
            cost.AddResource(ingredient_2, ingredient_2_count);
            cost.AddResource(ingredient_3, ingredient_3_count);
            cost.AddResource(ingredient_4, ingredient_4_count);
            return cost;
        }
    }
}

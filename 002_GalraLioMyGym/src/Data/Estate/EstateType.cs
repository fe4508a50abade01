/*
 * Describes one kind of estate item loaded from a CSV table. CSVName maps columns either to fields
 * or to private setter methods that fill the exercise and gym size slots. The predicates classify
 * items by Subtype, and IsSimple compares the level requirement with a threshold from the balance
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Serialization.Converters;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Data.Estate
{
    [JsonConverter(typeof(EstateTypeJsonConverter))]
    public class EstateType
    {
        public int id;

        public string locNameId;

        public Subtype itemType;

        public int resourceId;

        [CSVName("level requirement")]
        public int levelRequirement;

        [CSVName("trainer level requirement")]
        public int trainerLevelRequirement;

        [CSVName("assemble time")]
        public TimeSpan assemblyTime;

        [CSVName("")]
        public int[] exercisesIds;

        public int sellPrice;

        [CSVName("")]
        public Stats stats;

        [CSVName("")]
        public ItemPrice price;

        public List<ItemPrice> multiPrice;

        public int style;

        public Exercise[] exercises;

        public int[] countForGymSize;

        /// <summary>
        /// The -1 entries stand for empty exercise and gym size slots until the ex1 to ex3 and
        /// gymSize columns fill them.
        /// </summary>
        public EstateType()
        {
            exercisesIds = new[] { -1, -1, -1 };
            itemType = Subtype.Training;
            price = null;
            multiPrice = new List<ItemPrice>();
            countForGymSize = new[] { -1, -1, -1 };
        }

        /// <summary>
        /// Copies field by field and rebuilds each exercise with new Exercise, while the two int
        /// arrays and the multiPrice list are shared with the source. trainerLevelRequirement and
        /// sellPrice are not copied and stay 0. source.exercises must not be null.
        /// </summary>
        public EstateType(EstateType source)
        {
            id = source.id;
            locNameId = source.locNameId;
            itemType = source.itemType;
            resourceId = source.resourceId;
            levelRequirement = source.levelRequirement;
            assemblyTime = source.assemblyTime;
            exercisesIds = source.exercisesIds;
            stats = source.stats;
            price = source.price;
            multiPrice = source.multiPrice;
            style = source.style;
            exercises = source.exercises.Select(e => new Exercise(e)).ToArray();
            countForGymSize = source.countForGymSize;
        }

        [CSVName("ItemType")]
        // ReSharper disable once UnusedMember.Local
        private bool SetItemType(string value)
        {
            try
            {
                itemType = (Subtype) Enum.Parse(typeof(Subtype), value, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [CSVName("ex1"), UsedImplicitly]
        private void AddExercise1(int value)
        {
            exercisesIds[0] = value;
        }

        [CSVName("ex2"), UsedImplicitly]
        private void AddExercise2(int value)
        {
            exercisesIds[1] = value;
        }

        [CSVName("ex3"), UsedImplicitly]
        private void AddExercise3(int value)
        {
            exercisesIds[2] = value;
        }

        /// <summary>
        /// Returns the index of the first slot whose exercise has the same id, skipping null slots,
        /// or -1 if there is none. For example, slots [A, null, C] searched for C give 2.
        /// </summary>
        public int GetExerciseTier(Exercise exercise)
        {
            for (var i = 0; i < exercises.Length; i++)
            {
                if (exercises[i] != null
                    && exercises[i].id == exercise.id)
                {
                    return i;
                }
            }

            return -1;
        }

        [CSVName("gymSize for second"), UsedImplicitly]
        private void AddSizeCount1(int value)
        {
            countForGymSize[0] = value;
        }

        [CSVName("gymSize for third"), UsedImplicitly]
        private void AddSizeCount2(int value)
        {
            countForGymSize[1] = value;
        }

        [CSVName("gymSize for fourth"), UsedImplicitly]
        private void AddSizeCount3(int value)
        {
            countForGymSize[2] = value;
        }

        /// <summary>
        /// True for Training, Sport and ActiveDecor. The Training aliases count too, because they
        /// share its value.
        /// </summary>
        public bool isUsable {
            get {
                return itemType == Subtype.Training || itemType == Subtype.Sport || itemType == Subtype.ActiveDecor;
            }
        }

        public bool keepIfWasStatic {
            get { return (itemType == Subtype.Training || itemType == Subtype.Decor || itemType == Subtype.ActiveDecor); }
        }

        /// <summary>
        /// Reads the threshold from DataTables.instance, so the balance data must already be
        /// loaded. With a threshold of 5, level 5 is simple and level 6 is not.
        /// </summary>
        public bool IsSimple() {
            int simpleThreshold = DataTables.instance.balanceData.Quests.VisitorQuests.simpleEquipmentLevelThreshold;
            return levelRequirement <= simpleThreshold;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}, {2}: {3}", "itemType", itemType, "id", id);
        }

        public enum Subtype
        {
            Training,
            Decor,
            ActiveDecor,
            Chair,
            Door,
            AdvertisingTV,
            Sport,

            // Older names of Training still used by the code: training equipment is sold as
            // "Equipment", is strength equipment, and shows the exercise selector as a "Dummy".
            Equipment = Training,
            Strength = Training,
            Dummy = Training,
        }
    }
}

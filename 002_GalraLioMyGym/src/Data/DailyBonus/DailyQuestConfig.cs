/*
 * Holds the settings for one daily quest type, where most values are arrays indexed by grade, and
 * flattens them into a DailyQuestGradeConfig for a single grade. A JMath value pairs an operation
 * with integer data, and a StorableReward gives an amount over a set of storable types. Enum
 * fields are written to JSON by name.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Data.DailyBonus
{
    [Serializable]
    public class DailyQuestConfig
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public Quests.DailyQuest.DailyQuestType Type;

        public int Level;

        public int Reset;

        public int LeadTime;

        public JMath[] Related;
        public JMath[] Exercise;
        public JMath[] Equipment;
        public JMath[] RewardExp;
        public JMath[] RewardCoins;
        public JMath[] Goal;
        public JMath[][] RelatedGoal;
        public StorableReward[][] RewardResource { get; set; }

        /// <summary>
        /// Clamps grade to the last grade and takes that entry from each array, so a null array
        /// becomes a null field. For example, Goal of length 3 with grade 5 reads index 2. The
        /// grade must not be negative, and any non-null array shorter than the clamped index plus
        /// one throws.
        /// </summary>
        public DailyQuestGradeConfig GetQuestGradeConfig(int grade = 0) {
            var grades = Math.Min(grade, maxGrade - 1);
            return new DailyQuestGradeConfig {
                Type = Type,
                Level = Level,
                Reset = Reset,
                LeadTime = LeadTime,
                Related = Related?[grades],
                Exercise = Exercise?[grades],
                Equipment = Equipment?[grades],
                RewardExp = RewardExp?[grades],
                RewardCoins = RewardCoins?[grades],
                Goal = Goal?[grades],
                RelatedGoal = RelatedGoal?[grades],
                RewardResource = RewardResource?[grades]
            };
        }

        /// <summary>
        /// Only Goal and RelatedGoal are used to count grades, with a null array counting as 1, so
        /// the other arrays must be at least this long for the top grades.
        /// </summary>
        public int maxGrade {
            get { return Math.Max(Goal?.Length ?? 1, RelatedGoal?.Length ?? 1); }
        }
    }

    public class DailyQuestGradeConfig
    {
        public Quests.DailyQuest.DailyQuestType Type;

        public int Level;

        public int Reset;

        public int LeadTime;

        public JMath Related;
        public JMath Exercise;
        public JMath Equipment;
        public JMath RewardExp;
        public JMath RewardCoins;
        public JMath Goal;
        public JMath[] RelatedGoal;
        public StorableReward[] RewardResource;
    }

    [Serializable]
    public class StorableReward
    {
        public int Amount;
        public StorableType[] Types;
    }

    [Serializable]
    public class JMath
    {
        public int[] Data;

        [JsonConverter(typeof(StringEnumConverter))]
        public JOp A { get; set; }

        /// <summary>
        /// Shorthand that tags the values with JOp.Data.
        /// </summary>
        public static JMath To(params int[] values)
        {
            return new JMath(JOp.Data, values);
        }

        public static JMath To(JOp type, params int[] values)
        {
            return new JMath(type, values);
        }

        public JMath() { }

        public JMath(int value)
        {
            Data = new[] { value };
        }

        public JMath(JOp type)
        {
            A = type;
        }

        public JMath(JOp type, params int[] values)
        {
            A = type;
            Data = values;
        }
    }
}

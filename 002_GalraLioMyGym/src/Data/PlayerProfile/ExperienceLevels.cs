/*
 * Converts between total experience and player level using a table of cumulative level-up totals.
 * Level L covers experience from table[L-1] up to, but not including, table[L]. Experience below
 * table[0] is level 0, and experience past the last entry is level Length. GetLevelByTable finds
 * the level for an amount of experience. ExpByLvl and GetExpThreshold give where a level starts
 * and how wide it is. GetExpRatio and GetExpByLevelAndExpFraction convert between experience and a
 * fraction of the current level, in opposite directions.
 */
using System.Linq;
using System;
using UnityEngine;

namespace GalraLio.MyGym.Data.PlayerProfile
{
    public class ExperienceLevels
    {
        public int[] LevelUpsData { get; }
        public int MaxLevel => LevelUpsData.Length;
        public int MaxExp => LevelUpsData.Last();

        public ExperienceLevels(int[] levelUpsData)
        {
            LevelUpsData = levelUpsData;
        }

        /// <summary>
        /// Width of a level in experience. Level 0 and levels from Length up have no previous or
        /// next entry, so they return 0.
        /// </summary>
        public int GetExpThreshold(int level)
        {
            if (level <= 0 || level >= LevelUpsData.Length)
            {
                return 0;
            }
            int prevLevelup = LevelUpsData[level - 1];

            return LevelUpsData[level] - prevLevelup;
        }

        /// <summary>
        /// For example, with the table [0, 100, 250], level 2 and 130 experience, this gives
        /// "30/150". Experience below the level start shows 0 rather than a negative number.
        /// </summary>
        public string GetExpRatioStr(int expValue_, int curLevel)
        {
            if (curLevel <= 0 || curLevel >= LevelUpsData.Length)
            {
                return string.Empty;
            }

            int expValue = expValue_; 
            int curLevel_ = curLevel;

            int prevLevelup = LevelUpsData[curLevel_ - 1];
            int nextLevelup = LevelUpsData[curLevel_];
            int current = Mathf.Max(0, expValue - prevLevelup);
            int needed = nextLevelup - prevLevelup;

            return current + "/" + needed;
        }

        /// <summary>
        /// The result is not clamped, so experience outside the level gives a value below 0 or
        /// above 1. With the table [0, 100, 250], level 2 and 130 experience, the result is 30 /
        /// 150 = 0.2. curLevel must not be negative.
        /// </summary>
        public decimal GetExpRatio(int expValue, int curLevel)
        {
            if (curLevel >= LevelUpsData.Length)
            {
                return 0.999999999999999m;
            }
            
            int prevLevelup = GetPrevExpThreshold(curLevel);
            decimal oldNeeded = GetCurrentExpThresholdByLevel(curLevel) - prevLevelup;
            if (oldNeeded <= 0)
            {
                return decimal.MaxValue;
            }
            return (expValue - prevLevelup) / oldNeeded;
        }

        /// <summary>
        /// Returns table[level - 1] for levels 1 to Length - 1. Level 0 and levels outside the
        /// table return 0.
        /// </summary>
        public int GetPrevExpThreshold(int level)
        {
            int prevLevelup = 0;
            for (int i = 0; i < LevelUpsData.Length; i++)
            {
                if (level == i)
                {
                    return prevLevelup;
                }
                else
                {
                    prevLevelup = LevelUpsData[i];
                }
            }
            return 0;
        }

        public int GetCurrentExpThresholdByLevel(int level)
        {
            return LevelUpsData[level];
        }

        /// <summary>
        /// lvl - 1 is clamped into the table, so levels 0 and 1 both read table[0] and any level
        /// past the end reads the last entry.
        /// </summary>
        public int ExpByLvl(int lvl)
        {
            lvl--;
            if(lvl < 0)
            {
                lvl = 0;
            }

            if (lvl < LevelUpsData.Length)
            {
                return LevelUpsData[lvl];
            }
            else
            {
                return LevelUpsData[LevelUpsData.Length - 1];
            }
        }

        /// <summary>
        /// The first entry above expVal gives the level. For example, with [0, 100, 250], 130 gives
        /// 2 and 300 gives 3.
        /// </summary>
        public int GetLevelByTable(int expVal)
        {
            for (int i = 0; i < LevelUpsData.Length; i++)
            {
                int exp = LevelUpsData[i];
                if (expVal < exp)
                {
                    return i;
                }
            }
            return LevelUpsData.Length;
        }

        /// <summary>
        /// Returns -1 once the experience has passed every entry.
        /// </summary>
        public int GetCurrentExpThreshold(int expValue)
        {
            for (int i = 0; i < LevelUpsData.Length; i++)
            {
                var exp = LevelUpsData[i];
                if (expValue < exp)
                {
                    return exp;
                }
            }
            return -1;
        }

        /// <summary>
        /// Inverse of GetExpRatio. The offset is clamped to threshold - 1, so the result stays
        /// inside the level. With [0, 100, 250] and level 2, fraction 0.2 gives 130 and fraction 1
        /// gives 249.
        /// </summary>
        public int GetExpByLevelAndExpFraction(decimal expFract, int level)
        {
            int prevThreshold = ExpByLvl(level);
            int threshold = GetExpThreshold(level);

            int offset = (int)Math.Round(threshold * expFract);
            offset = Mathf.Clamp(offset, 0, threshold - 1);

            return prevThreshold + offset;
        }
    }
}

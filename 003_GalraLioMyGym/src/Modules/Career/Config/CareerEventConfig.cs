/*
 * Tuning for one career event: entry gates (MinLevel, stat Requirements), energy cost, and the
 * multipliers CareerEvent applies to lootbox coins and XP for each place.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Modules.Career.Config
{
    public class CareerEventConfig
    {
        public string Id { get; set; }
        public string MiniGame { get; set; }
        public string MiniGameLevel { get; set; }
        public int Complexity { get; set; }
        public int MinLevel { get; set; }
        public int StatsGap { get; set; }
        /// <summary>
        /// Values are compared with careerist stat levels, not raw stat values.
        /// </summary>
        public Dictionary<ExerciseType, int> Requirements { get; set; }
        public int EnergyCost { get; set; }
        public int CoinsMultiplier { get; set; }
        public int XpMultiplier { get; set; }
    }
}

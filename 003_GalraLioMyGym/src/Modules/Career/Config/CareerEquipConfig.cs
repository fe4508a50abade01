/*
 * Tuning for one equipment entry, which CareerConfig finds by Id, reading its energy cost,
 * duration in minutes and per-stat effects.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Modules.Career.Config
{
    public class CareerEquipConfig
    {
        public string Id { get; set; }
        public int EnergyCost { get; set; }
        public float DurationMin { get; set; }
        public Dictionary<ExerciseType, int> Effects { get; set; }
    }
}

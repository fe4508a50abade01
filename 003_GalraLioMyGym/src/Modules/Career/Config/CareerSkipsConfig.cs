/*
 * Skip balance settings, kept separately for single exercises and for whole training sequences.
 */
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Modules.Career.Config
{
    public class CareerSkipsConfig
    {
        public SkipSettingsBalance SingleExerciseSettings { get; set; }
        public SkipSettingsBalance TrainingSequenceSettings { get; set; }
    }
}

/*
 * General career settings; LevelToStart decides when career opens and gates the career tutorials.
 */
namespace GalraLio.MyGym.Modules.Career.Config
{
    public class GeneralCareerConfig
    {
        public int LevelToStart { get; set; }
        public int[] CareeristExpBounds { get; set; }
        public int TrainingSequenceExpReward { get; set; }
    }
}

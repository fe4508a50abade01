/*
 * Energy tuning: per-careerist energy values, restore interval and restore cost.
 */
namespace GalraLio.MyGym.Modules.Career.Config
{
    public class CareerEnergyConfig
    {
        public int[] CareeristEnergyValues { get; set; }
        public int RestoreEnergySeconds { get; set; }
        public float EnergyRestoreCost { get; set; }
    }
}

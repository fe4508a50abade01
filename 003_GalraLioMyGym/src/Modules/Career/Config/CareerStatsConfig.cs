/*
 * Inputs to GenerateDefaultStats: the starting stat pool, the level count and the per-level growth
 * factor.
 */
namespace GalraLio.MyGym.Modules.Career.Config
{
    public class CareerStatsConfig
    {
        public int StatsBase { get; set; }
        public int MaxStatLevel { get; set; }
        public float StatGrowthCoef { get; set; }
    }
}

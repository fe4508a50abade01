/*
 * Process-wide static debug switches and values, readable and writable from anywhere without
 * injection.
 */
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Logic
{
    public static class DebugHacks
    {
        /// <summary>
        /// Mutable statics: a change lasts until the process ends and every reader sees it.
        /// </summary>
        public static bool visitorCanUseAnyEquipment = false;
        public static bool gamePassedLoading = false;
        public static bool tutorialRunning = false;
        public static bool questsBooster = false;
        public static bool fastEquipmentBreakage = false;
        public static bool saveThisFrame = false;
        public static bool disablePasserbys = false;
        public static bool disableTrainers = false;
        public static float autoPlayRate = 2;
        public static int forcedTrainerLevel = 0;
        
        /// <summary>
        /// Three EquipmentUseHPCosts entries from fixed pairs; the array itself is shared and its
        /// elements can be replaced.
        /// </summary>
        public static EquipmentUseHPCosts[] fastEquipmentBreakageCosts = new[]
        {
            new EquipmentUseHPCosts(30, 40),
            new EquipmentUseHPCosts(40, 50),
            new EquipmentUseHPCosts(50, 60)
        };

    }
}

/*
 * Debug mode switches stored as integers under fixed string keys: each property reads its key and
 * treats any non-zero value as on, and writes 1 for true and 0 for false.
 */
using UnityEngine;

namespace GalraLio.MyGym.Logic
{
    public class LocalDebugData
    {
        /// <summary>
        /// Each key string must stay unique, or two switches would share one stored value.
        /// </summary>
        private static string noSaveKey = "dbgNoSave";

        /// <summary>
        /// Properties are static, so no instance is needed.
        /// </summary>
        public static bool NoSaveMode
        {
            get => GetValue(noSaveKey) != 0;
            set => SetValue(noSaveKey, value ? 1 : 0);
        }

        private static string noPromoKey = "dbgNoPromo";

        public static bool NoPromoMode
        {
            get => GetValue(noPromoKey) != 0;
            set => SetValue(noPromoKey, value ? 1 : 0);
        }

        private static string noTutorialsKey = "dbgNoTutorials";

        public static bool NoTutorialsMode
        {
            get => GetValue(noTutorialsKey) != 0;
            set => SetValue(noTutorialsKey, value ? 1 : 0);
        }

        private static string shortExercisesKey = "dbgShortExercises";

        public static bool ShortSportsmenExercisesMode
        {
            get => GetValue(shortExercisesKey) != 0;
            set => SetValue(shortExercisesKey, value ? 1 : 0);
        }

        private static void SetValue(string key, int value)
        {
        }

        private static int GetValue(string key)
        {
            return 0;
        }
    }
}

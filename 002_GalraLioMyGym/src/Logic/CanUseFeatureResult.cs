/*
 * Immutable result of a feature-availability check: a state plus a level number, with shortcuts
 * for the usable and locked states.
 */
namespace GalraLio.MyGym.Logic{
    public struct CanUseFeatureResult
    {
        public enum ResultType
        {
            DependencyLocked,
            LockedNeededLevel,
            AvailableForUnlock,
            Pending,
            CanUse,
            /// <summary>
            /// The sport club's zone sign names the dependency lock so: it shows the locked message.
            /// </summary>
            Available = DependencyLocked,
        }

        public ResultType Type { get; }
        public int Level { get; }
        
        public CanUseFeatureResult(ResultType type, int level)
        {
            Type = type;
            Level = level;
        }
        
        /// <summary>
        /// Level is 0 when only the state is given.
        /// </summary>
        public CanUseFeatureResult(ResultType type)
        {
            Type = type;
            Level = 0;
        }

        public bool CanUse => Type == ResultType.CanUse;
        /// <summary>
        /// Pending and CanUse are not locked; Available shares DependencyLocked's value, so it
        /// counts as locked too.
        /// </summary>
        public bool IsLocked => Type == ResultType.DependencyLocked
                                || Type == ResultType.AvailableForUnlock
                                || Type == ResultType.LockedNeededLevel;
    }
}

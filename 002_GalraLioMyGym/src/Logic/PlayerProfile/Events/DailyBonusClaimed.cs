/*
 * Declares a static event with no arguments, raised when the daily bonus is claimed.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.PlayerProfile.Events
{
    public class DailyBonusClaimed : StaticEvent<DailyBonusClaimed.Delegate>
    {
        public delegate void Delegate();
    }
}

/*
 * Declares a static event that carries the new player level as an int.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.PlayerProfile.Events
{
    public class LevelUpEvent : StaticEvent<LevelUpEvent.Delegate, int>
    {
        public delegate void Delegate(int lvl);
    }
}

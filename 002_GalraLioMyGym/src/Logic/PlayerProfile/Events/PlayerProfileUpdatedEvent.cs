/*
 * Declares a static event with no arguments that signals the player profile has changed.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.PlayerProfile.Events
{
    public class PlayerProfileUpdatedEvent : StaticEvent<PlayerProfileUpdatedEvent.Delegate>
    {
        public delegate void Delegate();
    }
}

/*
 * Declares two static events about storage: one for when it is full and one for when its contents
 * change.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.PlayerProfile.Events
{
    public class StorageIsFull : StaticEvent<StorageIsFull.Delegate, bool>
    {
        public delegate void Delegate(bool showWarningFirst);
    }

    /// <summary>
    /// Carries the stored total, the capacity and the ratio between them.
    /// </summary>
    public class StorageUpdatedEvent : StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>
    {
        public delegate void Delegate(int countTotal, int capacity, float capacityRatio);
    }
}

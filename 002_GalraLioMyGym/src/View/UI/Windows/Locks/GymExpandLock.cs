/*
 * Lock that marks a shop item as blocked until a room is expanded, and shows a localized message
 * naming the required room.
 */
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class GymExpandLock : Lock
    {
        private readonly string room;

        public GymExpandLock(string room)
        {
            this.room = room;
        }

        public override bool IsLockedByGymExpand => true;
        public override string RoomNeeded => Loc.Get("shopUnlockRequired", room);
    }
}

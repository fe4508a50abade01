/*
 * Lock that blocks an item until the gym reaches a given size, carried by GymSizeNeeded.
 */
namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class GymSizeLock : Lock
    {
        public GymSizeLock(int gymSizeNeeded)
        {
            GymSizeNeeded = gymSizeNeeded;
        }

        public override bool IsLockedByGymSize => true;
        public override int GymSizeNeeded { get; }
    }
}

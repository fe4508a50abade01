/*
 * Lock that reports nothing blocking by turning IsLocked off.
 */
namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class NoLock : Lock
    {
        public override bool IsLocked => false;
    }
}

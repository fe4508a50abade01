/*
 * Lock that blocks an item below a player level, exposed as both Level and LevelNeeded.
 */
namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    public class LevelLock : Lock
    {
        public int Level { get; }

        public LevelLock(int level)
        {
            Level = level;
        }

        public override bool IsLockedByLevel => true;
        public override int LevelNeeded => Level;
    }
}

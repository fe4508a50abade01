using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// Hands the save chosen at startup (or on a reload) to the game launch, which may ask for it
    /// before it is chosen; also keeps one snapshot to come back to, e.g. after a friend's gym.
    /// </summary>
    public class SaveHolder
    {
        private TaskCompletionSource<SaveData> current = new TaskCompletionSource<SaveData>();
        private SaveData snapshot;

        /// <summary>
        /// A save set before anyone asked replaces any earlier one not yet retrieved. No save (both
        /// saves unreadable) sets nothing: the launch waits while the error dialog is up.
        /// </summary>
        public void SetSave(SaveData save)
        {
            if (save == null)
            {
                return;
            }
            if (current.Task.IsCompleted)
            {
                current = new TaskCompletionSource<SaveData>();
            }
            current.SetResult(save);
        }

        /// <summary>
        /// Completes with the save set last, waiting for it when none is set yet. The save is
        /// taken: the next launch waits for the next one.
        /// </summary>
        public async Task<SaveData> RetreiveAsync()
        {
            var pending = current;
            var save = await pending.Task;
            if (current == pending)
            {
                current = new TaskCompletionSource<SaveData>();
            }
            return save;
        }

        public void MakeSnapshot(SaveData save)
        {
            snapshot = save;
        }

        /// <summary>
        /// Makes the snapshot the save for the next launch.
        /// </summary>
        public void RestoreSnapshot()
        {
            SetSave(snapshot);
        }
    }
}

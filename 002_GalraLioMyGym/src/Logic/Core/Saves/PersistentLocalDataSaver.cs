/*
 * Keeps the local id file in Unity's persistent data directory. After each save, it asks the
 * platform layer to mark that file as excluded from backup.
 */
using UnityEngine;


namespace GalraLio.MyGym.Logic.Core.Saves
{
    using GalraLio.MyGym.Core.PlatformSpecific;
    using GalraLio.MyGym.Logic.Core.Saves;

    public class PersistentLocalDataSaver : FileLocalDataSaver
    {
        [Inject]
        public Platform Platform { get; set; }

        protected override string DataLocation
        {
            get { return Application.persistentDataPath; }
        }

        protected override void OnFileSaved()
        {
            Platform.MarkFileAsNonBackUpable(FullPath);
        }
    }
}

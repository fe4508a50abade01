/*
 * Holds the client and profile ids in memory and writes them through the injected ILocalDataSaver.
 * Every setter calls TrySave. Nothing is written before EnableAutoSave or while Game.IsReadOnly,
 * so TryRestore can fill the ids without an immediate rewrite.
 */
namespace GalraLio.MyGym.Logic.Core.Saves
{
    public class LocallySavedData 
    {
        [Inject]
		public ILocalDataSaver LocalDataSaver { get; set; }

        [Inject]
        public Core.Game Game { get; set; }

        bool saveEnabled;

        public string ClientId { get; private set; }
        public string ProfileId { get; private set; }

        public bool TryRestore()
        {
            return LocalDataSaver.TryRestore(this);
        }

        public void EnableAutoSave()
        {
            saveEnabled = true;
            // Saves at once, so ids set before autosave was enabled are persisted.
            TrySave();
        }

        public void SetProfileId(string profileId)
        {
            GalraLio.Debug.Log("Setting profile ID to " + profileId);
            ProfileId = profileId;
            TrySave();
        }

        void TrySave()
        {
            if (saveEnabled && !Game.IsReadOnly)
            {
                LocalDataSaver.Save(this);
            }
        }

        public void InitWithClientId(string clientId)
        {
            ClientId = clientId;
            TrySave();
        }
    }
}

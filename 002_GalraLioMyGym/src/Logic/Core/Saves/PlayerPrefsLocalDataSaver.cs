/*
 * Stores the client and profile ids as two PlayerPrefs strings instead of a file.
 */
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core.Saves
{ 
    public class PlayerPrefsLocalDataSaver : ILocalDataSaver
    {
        const string ClientIdKey = "local:cid";
        const string ProfileIdKey = "local:pid";

        public bool TryRestore(LocallySavedData data)
        {
            // The client id key alone decides success. The profile id is restored only if its own
            // key exists; otherwise ProfileId is left unchanged.
            if (PlayerPrefs.HasKey(ClientIdKey))
            {
                Restore(data);
                return true;
            }
            return false;
        }

        public void Save(LocallySavedData data)
        {
            PlayerPrefs.SetString(ClientIdKey, data.ClientId);
            PlayerPrefs.SetString(ProfileIdKey, data.ProfileId);
        }

        void Restore(LocallySavedData data)
        {
            var clientId = PlayerPrefs.GetString(ClientIdKey);
            data.InitWithClientId(clientId);

            if (PlayerPrefs.HasKey(ProfileIdKey))
            {
                data.SetProfileId(PlayerPrefs.GetString(ProfileIdKey));
            }
        }
    }
}

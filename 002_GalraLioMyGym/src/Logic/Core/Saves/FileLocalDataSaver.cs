/*
 * Persists the client and profile ids as a UTF-16 JSON file named localdata.dat, in a directory
 * each subclass supplies. Save serializes a LocalDataSave, writes it through
 * FileHelpers.SafeWriteFile, then calls the OnFileSaved hook. TryRestore reads and parses the same
 * file back into a LocallySavedData.
 */
using System.IO;
using System.Text;
using FileSystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    public abstract class FileLocalDataSaver : ILocalDataSaver
    {
        const string Filename = "localdata.dat";

        protected abstract string DataLocation {get;}

        protected string FullPath {
            get { return DataLocation + Path.DirectorySeparatorChar + Filename; }
        }

        public bool TryRestore(LocallySavedData data)
        {
            try
            {
                var file = File.ReadAllBytes(FullPath);
                // The bytes are decoded as UTF-16 to match Save. A missing file, bad JSON or any
                // exception thrown while applying the ids is logged and returns false.
                var localDataSave = JsonConvert.DeserializeObject<LocalDataSave>(Encoding.Unicode.GetString(file));

                // InitWithClientId and SetProfileId each call TrySave, so restoring writes the
                // file back only if autosave is already enabled.
                data.InitWithClientId(localDataSave.ClientId);
                data.SetProfileId(localDataSave.ProfileId);
            }
            catch (System.Exception e)
            {
                GalraLio.Debug.LogWarning(string.Format("Got exception: {0}", e));
                return false;
            }

            return true;
        }

        public void Save(LocallySavedData data)
        {
            var save = new LocalDataSave {ClientId = data.ClientId, ProfileId = data.ProfileId};
            var serializeObject = JObject.FromObject(save).ToString();
            
            FileHelpers.SafeWriteFile(Encoding.Unicode.GetBytes(serializeObject), FullPath);
            OnFileSaved();
        }

        protected virtual void OnFileSaved() {}
    }
}

using System.Threading.Tasks;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// Reads a packed save by key; null when there is none.
    /// </summary>
    public interface ISaveIoReader
    {
        Task<byte[]> Read(string key = null);
    }

    /// <summary>
    /// Reads and writes packed saves; Write tells whether the save was stored.
    /// </summary>
    public interface ISaveIoWorker : ISaveIoReader
    {
        Task<bool> Write(string key, byte[] data);
    }

    public interface ILocalDataSaver
    {
        bool TryRestore(LocallySavedData data);

        void Save(LocallySavedData data);
    }
}

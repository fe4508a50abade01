using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Packers
{
    /// <summary>
    /// Turns a save's JSON into the stored bytes and back.
    /// </summary>
    public interface ISavePacker
    {
        byte[] Pack(JObject json);

        JObject Unpack(byte[] data);
    }
}

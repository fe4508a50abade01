using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Logic.Core.Saves.Converters
{
    /// <summary>
    /// Brings a save's JSON from the version in its header up to a later one, in place.
    /// </summary>
    public interface ISaveConverter
    {
        JObject ConvertToLatest(JObject json);

        JObject ConvertTo(int version, JObject json);
    }
}

using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Parsers
{
    /// <summary>
    /// Turns a save's JSON into the save model and back.
    /// </summary>
    public interface ISaveParser
    {
        SaveModel FromJson(JObject json);

        JObject ToJson(SaveModel saveModel);
    }
}

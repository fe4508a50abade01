using System.Collections.Generic;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// Read side of a config source: key to raw text (CSV or JSON).
    /// </summary>
    public interface IConfigProvider
    {
        bool TryGetValue(string key, out string value);

        IDictionary<string, string> GetAllConfigPairs();
    }
}

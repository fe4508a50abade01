using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalraLio.MyGym.Core.Custom.impl
{
    /// <summary>
    /// A config backend: one fetch of all key/value pairs it holds.
    /// </summary>
    public interface IConfigServiceWrapper
    {
        Task<IDictionary<string, string>> Fetch();
    }
}

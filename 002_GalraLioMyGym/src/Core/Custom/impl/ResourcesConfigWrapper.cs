using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Custom.impl
{
    /// <summary>
    /// Local configs: every text asset under Resources/BalanceTables, keyed by its file name.
    /// </summary>
    public class ResourcesConfigWrapper : IConfigServiceWrapper
    {
        public const string Folder = "BalanceTables";

        public Task<IDictionary<string, string>> Fetch()
        {
            IDictionary<string, string> pairs = Resources.LoadAll<TextAsset>(Folder)
                .GroupBy(asset => asset.name)
                .ToDictionary(group => group.Key, group => group.First().text);
            return Task.FromResult(pairs);
        }
    }
}

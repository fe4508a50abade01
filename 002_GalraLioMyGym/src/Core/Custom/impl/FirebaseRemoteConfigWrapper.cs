using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.RemoteConfig;

namespace GalraLio.MyGym.Core.Custom.impl
{
    /// <summary>
    /// Remote configs: fetches and activates the remote values, then reads every key as text.
    /// </summary>
    public class FirebaseRemoteConfigWrapper : IConfigServiceWrapper
    {
        public async Task<IDictionary<string, string>> Fetch()
        {
            var remoteConfig = FirebaseRemoteConfig.DefaultInstance;
            await remoteConfig.FetchAndActivateAsync().ConfigureAwait(false);
            return remoteConfig.AllValues.ToDictionary(pair => pair.Key, pair => pair.Value.StringValue);
        }
    }
}

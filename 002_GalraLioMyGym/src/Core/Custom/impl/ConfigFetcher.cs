/*
 * Keeps two layers of string config pairs: defaults that callers add, and pairs fetched
 * asynchronously through ServiceWrapper. StartFetching launches the fetch and keeps its task,
 * which Wait blocks on and WaitFor races against a timeout. Lookups work at any time and read only
 * defaults until the fetch completes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Data.RemoteConfiguration;

namespace GalraLio.MyGym.Core.Custom.impl
{
    /// <summary>
    /// Fetches once through its service wrapper; fetched values override the defaults. A failed
    /// fetch is logged and leaves only the defaults.
    /// </summary>
    public class ConfigFetcher : IConfigFetcher
    {
        /// <summary>
        /// Must be set before StartFetching, since Fetch calls it directly.
        /// </summary>
        public IConfigServiceWrapper ServiceWrapper { get; set; }

        private readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        private IDictionary<string, string> fetched = new Dictionary<string, string>();
        /// <summary>
        /// Null until StartFetching, so Wait and WaitFor return at once before it.
        /// </summary>
        private Task fetching;

        public void SetDefault(IDictionary<string, string> pairs)
        {
            foreach (var pair in pairs)
            {
                defaults[pair.Key] = pair.Value;
            }
        }

        public void StartFetching()
        {
            fetching = Fetch();
        }

        private async Task Fetch()
        {
            try
            {
                // A null result becomes an empty dictionary, so lookups never see null. The whole
                // dictionary is replaced, and after an exception it keeps its previous contents.
                fetched = await ServiceWrapper.Fetch().ConfigureAwait(false) ?? new Dictionary<string, string>();
            }
            catch (Exception e)
            {
                Debug.LogError($"Config fetch through {ServiceWrapper.GetType().Name} failed: {e}");
            }
        }

        public void Wait()
        {
            fetching?.Wait();
        }

        public Task WaitFor(Task timeout)
        {
            // WhenAny does not stop the fetch: if timeout wins, lookups use defaults until the
            // fetch lands.
            return fetching == null ? Task.CompletedTask : Task.WhenAny(fetching, timeout);
        }

        public bool TryGetValue(string key, out string value)
        {
            // Example: default a=1 and fetched a=2 give 2; a key only in defaults gives its
            // default.
            return fetched.TryGetValue(key, out value) || defaults.TryGetValue(key, out value);
        }

        public IDictionary<string, string> GetAllConfigPairs()
        {
            // A new dictionary each call, so callers may change it without touching the fetcher.
            var all = new Dictionary<string, string>(defaults);
            foreach (var pair in fetched)
            {
                all[pair.Key] = pair.Value;
            }

            return all;
        }
    }
}

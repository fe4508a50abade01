/*
 * Runs API requests and, when a request has caching enabled, stores the finished request under its
 * full URI. A repeat call inside the expiry window then copies the stored result instead of going
 * to the network.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Network.Requests;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Core
{
    public class RequestCache
    {
        /// <summary>
        /// The stored request object itself is kept, along with an expiry moment in seconds on the
        /// Time.realtimeSinceStartup clock.
        /// </summary>
        private readonly IDictionary<string, (ApiRequest request, float expire)> cache =
            new Dictionary<string, (ApiRequest request, float expire)>();

        public async Task GetOrExecuteRequest(ApiRequest request, CancellationToken token)
        {
            if (!request.Caching.Enabled) // caching disabled
            {
                try
                {
                    await request.Execute(token);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"Got exception: {e}");
                    throw;
                }

                return;
            }

            string key = request.FullUri;
            if (cache.ContainsKey(key))
            {
                // Example: an entry with ExpirationSeconds 60 stored at 100 s expires at 160 s, so
                // a call at 161 s drops it and executes the request again.
                if (cache[key].expire < Time.realtimeSinceStartup)
                {
                    cache.Remove(key);
                }
                else
                {
                    request.CopyFrom(cache[key].request);
                    return;
                }
            }

            await request.Execute(token);
            // An exception from Execute skips this step, so a failed run is never stored.
            if (request.Caching.CanBeCached())
            {
                cache[key] = (request, Time.realtimeSinceStartup + request.Caching.ExpirationSeconds);
            }
        }

        public void ResetCache()
        {
            cache.Clear();
        }
    }

    public class CachingOptions
    {
        public bool Enabled { get; set; }
        public int ExpirationSeconds { get; set; }

        public Func<bool> CanBeCached { get; set; }

        /// <summary>
        /// Returns a fresh instance each time with Enabled false, so GetOrExecuteRequest takes the
        /// uncached path and does not reach the null CanBeCached.
        /// </summary>
        public static CachingOptions NoCaching => new CachingOptions();
    }
}

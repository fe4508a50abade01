/*
 * Holds the network configuration asset edited in the Unity inspector (boot hosts, timeouts and
 * save-upload timing) and derives the boot request path from it. NetworkSettings wraps the asset
 * through InspectorSettings and writes BootRequestUri once the data has loaded, so that property
 * stays unset until OnLoaded has run.
 */
using System.Collections.Generic;
using System.Diagnostics;

using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Core.Strange.Entities;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Core
{
    public class NetworkCoreSettings : ScriptableObject
    {
        #region Core settings
        [Header("Core Settings")]
        [ReorderableList]
        public List<string> hosts;

        public bool useReleaseServerInEditor = false;
        
        /// <summary>
        /// Always the first entry of hosts, so reading this throws when the list is empty.
        /// </summary>
        public string bootHost => hosts[0];
        public string BootRequestUri { get; set; }

        public string bootHostURLPath = "/data";

        [Tooltip("Time to live for cached 'network boot' state (in seconds).")]
        [Header("Connection Settings")]
        public float networkStatusCacheTimeout = 900f;

        [Tooltip("Maximum time we want to wait to the request to finish after the connection is established " +
                 "(in seconds).\n\nUsed with BestHTTP backend, for UnityWebRequest this setting is ignored.")]
        public float timeout = 60f;

        [Tooltip( "If set then if reading back the server's response fails, the request will fail immediately " +
                  "without retrying it again.\n\nUsed with BestHTTP backend, for UnityWebRequest this setting " +
                  "is ignored.")]
        public bool disableRetry = true;

        [Header("Sync options")]
        [SerializeField] public float saveUploadJobStartupDelay = 0.1f;

        [SerializeField]
        public float saveGameUploadRate = 30;

        [SerializeField]
        public float saveGameUploadRateAfterFailure = 10;

        [SerializeField]
        [Tooltip("Custom timeout for startup boot & login requests (in seconds). For other requests, default " +
                 "setting is used.\n\nUsed with BestHTTP backend, for UnityWebRequest this setting is ignored.")]
        public float startupLoginTimeout = 60f;

        [SerializeField]
        [Tooltip("Custom connection timeout for startup boot & login requests (in seconds). For other requests, " +
                 "default setting in NetworkCore is used.\n\nUsed with BestHTTP backend, for UnityWebRequest " +
                 "this setting is ignored.")]
        public float startupLoginConnectionTimeout = 20f;
        #endregion
    };

    public class NetworkSettings : InspectorSettings<NetworkCoreSettings>
    {
        protected override void OnLoaded()
        {
            // With the default bootHostURLPath of "/data" this gives "/data/mygym-boot.json", and
            // it replaces whatever BootRequestUri held before.
            Data.BootRequestUri = $"{Data.bootHostURLPath}/mygym-boot.json";
        }
        
        /// <summary>
        /// Because of the Conditional attribute, calls to this method are dropped from builds where
        /// the DEBUG symbol is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void SetDebugUri()
        {
            // In the editor with useReleaseServerInEditor set, the release boot path stays in
            // place. Every other DEBUG case switches to the debug file, for example
            // "/data/mygym-debug-boot.json".
            if (Application.isEditor && Data.useReleaseServerInEditor) 
                return;
            
            Data.BootRequestUri = $"{Data.bootHostURLPath}/mygym-debug-boot.json";
        }
    }
}

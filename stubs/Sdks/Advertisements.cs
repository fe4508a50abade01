// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever ready (no fill); showing one reports
// Failed to the caller's callback. Metadata given to it (the player's consent) is kept by category.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public enum PlacementState { Ready, NoFill }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public class MetaData
    {
        internal readonly string category;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public MetaData(string category) => this.category = category;

        public void Set(string key, object value) => values[key] = value;
    }

    public static class Advertisement
    {
        private static readonly Dictionary<string, MetaData> metaDataByCategory = new Dictionary<string, MetaData>();

        public static void SetMetaData(MetaData metaData) => metaDataByCategory[metaData.category] = metaData;

        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId) => isInitialized = true;

        public static bool IsReady() => false;
        public static bool IsReady(string placementId) => false;

        public static PlacementState GetPlacementState(string placementId) =>
            IsReady(placementId) ? PlacementState.Ready : PlacementState.NoFill;

        public static void Show(string placementId, ShowOptions showOptions) => showOptions?.resultCallback?.Invoke(ShowResult.Failed);
    }
}

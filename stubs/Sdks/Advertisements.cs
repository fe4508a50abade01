// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever ready (no fill); showing one reports
// Failed to the caller's callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public enum PlacementState { Ready, NoFill }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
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

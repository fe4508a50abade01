// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever ready unless a test calls
// Advertisement.SetTestAd; showing a ready ad reports the outcome the test gave to the caller's callback,
// and showing anything else reports Failed.
using System;
using System.Collections.Generic;
using System.Linq;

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
        private static readonly Dictionary<string, ShowResult> ready = new Dictionary<string, ShowResult>();

        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId) => isInitialized = true;

        /// <summary>Test hook: one ad becomes ready on the placement; showing it reports the given outcome.</summary>
        public static void SetTestAd(string placementId, ShowResult outcome) => ready[placementId ?? string.Empty] = outcome;

        /// <summary>Test hook: no ads ready and not initialised.</summary>
        public static void ResetTest()
        {
            ready.Clear();
            isInitialized = false;
        }

        public static bool IsReady() => isInitialized && ready.Count > 0;

        /// <summary>A null or empty placement means any placement.</summary>
        public static bool IsReady(string placementId) =>
            string.IsNullOrEmpty(placementId) ? IsReady() : isInitialized && ready.ContainsKey(placementId);

        public static PlacementState GetPlacementState(string placementId) =>
            IsReady(placementId) ? PlacementState.Ready : PlacementState.NoFill;

        /// <summary>Shows (and uses up) the ready ad, reporting its outcome; reports Failed when none is ready.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            var outcome = ShowResult.Failed;
            if (IsReady(placementId))
            {
                var key = string.IsNullOrEmpty(placementId) ? ready.Keys.First() : placementId;
                outcome = ready[key];
                ready.Remove(key);
            }
            showOptions?.resultCallback?.Invoke(outcome);
        }
    }
}

// Stand-in for the Tapjoy offerwall plugin (TapjoyUnity): the service is never reached, so connecting,
// the currency calls and content requests report failure.
using System;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;
        public static event Action OnConnectFailure;
        public static event Action<string, int> OnAwardCurrencyResponse;
        public static event Action<string> OnAwardCurrencyResponseFailure;
        public static event Action<string, int> OnSpendCurrencyResponse;
        public static event Action<string> OnSpendCurrencyResponseFailure;
        public static event Action<string, int> OnGetCurrencyBalanceResponse;
        public static event Action<string> OnGetCurrencyBalanceResponseFailure;
        public static event Action<string, int> OnEarnedCurrency;

        public static bool IsConnected => false;

        /// <summary>
        /// The key is ignored and OnConnectFailure fires at once, within this call, where the
        /// Tapjoy SDK contacts its service and raises the success or failure event later.
        /// </summary>
        public static void Connect(string sdkKey) => OnConnectFailure?.Invoke();
        public static void GetCurrencyBalance() => OnGetCurrencyBalanceResponseFailure?.Invoke("not connected");
        public static void SpendCurrency(int amount) => OnSpendCurrencyResponseFailure?.Invoke("not connected");
    }

    public class TJActionRequest
    {
        public void Completed() { }
    }

    public class TJPlacement
    {
        private readonly string name;

        public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
        public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;
        public static event Action<TJPlacement> OnRequestSuccess;
        public static event Action<TJPlacement, string> OnRequestFailure;
        public static event Action<TJPlacement> OnContentReady;
        public static event Action<TJPlacement> OnContentDismiss;
        public static event Action<TJPlacement> OnVideoStart;
        public static event Action<TJPlacement, string> OnVideoError;
        public static event Action<TJPlacement> OnVideoComplete;

        private TJPlacement(string name) { this.name = name; }

        public static TJPlacement CreatePlacement(string placementName) => new TJPlacement(placementName);

        public string GetName() => name;

        public bool IsContentAvailable() => false;
        /// <summary>
        /// OnRequestFailure fires synchronously, within this call, where Tapjoy sends the request
        /// to its service and raises the result later.
        /// </summary>
        public void RequestContent() => OnRequestFailure?.Invoke(this, "not connected");
        public void ShowContent() => OnVideoError?.Invoke(this, "no content");
    }
}

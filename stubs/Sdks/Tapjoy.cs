// Stand-in for the Tapjoy offerwall plugin (TapjoyUnity): it connects only when a test has called
// Tapjoy.SetTestService, and a placement has content only when a test has given it some
// (TJPlacement.SetTestContent). Shown content plays through and is used up; the currency balance is the
// test's and is spent for real.
using System;
using System.Collections.Generic;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        private static bool reachable;
        private static int balance;
        private const string CurrencyName = "Coins";

        public static event Action OnConnectSuccess;
        public static event Action OnConnectFailure;
        public static event Action<string, int> OnAwardCurrencyResponse;
        public static event Action<string> OnAwardCurrencyResponseFailure;
        public static event Action<string, int> OnSpendCurrencyResponse;
        public static event Action<string> OnSpendCurrencyResponseFailure;
        public static event Action<string, int> OnGetCurrencyBalanceResponse;
        public static event Action<string> OnGetCurrencyBalanceResponseFailure;
        public static event Action<string, int> OnEarnedCurrency;

        public static bool IsConnected { get; private set; }

        /// <summary>Test hook: the service answers connects, holding the given currency balance.</summary>
        public static void SetTestService(int currencyBalance)
        {
            reachable = true;
            balance = currencyBalance;
        }

        /// <summary>Test hook: unreachable service, no content, not connected.</summary>
        public static void ResetTest()
        {
            reachable = false;
            balance = 0;
            IsConnected = false;
            TJPlacement.ResetTest();
        }

        public static void Connect(string sdkKey)
        {
            IsConnected = reachable;
            if (IsConnected) OnConnectSuccess?.Invoke();
            else OnConnectFailure?.Invoke();
        }

        public static void GetCurrencyBalance()
        {
            if (IsConnected) OnGetCurrencyBalanceResponse?.Invoke(CurrencyName, balance);
            else OnGetCurrencyBalanceResponseFailure?.Invoke("not connected");
        }

        public static void SpendCurrency(int amount)
        {
            if (!IsConnected) OnSpendCurrencyResponseFailure?.Invoke("not connected");
            else if (amount > balance) OnSpendCurrencyResponseFailure?.Invoke("balance too low");
            else
            {
                balance -= amount;
                OnSpendCurrencyResponse?.Invoke(CurrencyName, balance);
            }
        }
    }

    public class TJActionRequest
    {
        public void Completed() { }
    }

    public class TJPlacement
    {
        private static readonly HashSet<string> testContent = new HashSet<string>();
        private readonly string name;
        private bool contentAvailable;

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

        /// <summary>Test hook: the next content request for this placement gets content.</summary>
        public static void SetTestContent(string placementName) => testContent.Add(placementName);

        internal static void ResetTest() => testContent.Clear();

        public static TJPlacement CreatePlacement(string placementName) => new TJPlacement(placementName);

        public string GetName() => name;

        public bool IsContentAvailable() => contentAvailable;

        public void RequestContent()
        {
            if (!Tapjoy.IsConnected || !testContent.Remove(name))
            {
                OnRequestFailure?.Invoke(this, Tapjoy.IsConnected ? "no content" : "not connected");
                return;
            }
            contentAvailable = true;
            OnRequestSuccess?.Invoke(this);
            OnContentReady?.Invoke(this);
        }

        /// <summary>Plays the content through and uses it up; without content the video reports an error.</summary>
        public void ShowContent()
        {
            if (!contentAvailable)
            {
                OnVideoError?.Invoke(this, "no content");
                return;
            }
            contentAvailable = false;
            OnVideoStart?.Invoke(this);
            OnVideoComplete?.Invoke(this);
            OnContentDismiss?.Invoke(this);
        }
    }
}

/*
 * Bridges the Tapjoy SDK to the offer wall manager. PostConstruct subscribes to SDK events and
 * connects, or runs the connect handler at once if already connected. ActivatePlacement creates
 * placements, deferring creation until connection, and availability handlers per placement are
 * told whether content is available after request, content, dismiss and video events. For
 * currency, a balance request is sent on connection or by UpdateBalance; a positive balance is
 * spent in full, and the spend response hands that amount to reward handlers or holds it until one
 * registers. Dispose unsubscribes every event and clears all state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Advertisements.Offerwall.api;
using GalraLio.MyGym.Core.PlatformSpecific;
using strange.extensions.injector.api;
using TapjoyUnity;
using Debug = GalraLio.Debug;

// ReSharper disable once CheckNamespace
namespace GalraLio.MyGym.Core.Advertisements.Offerwall.impl
{
  public class TapjoyOfferWallExtension : IOfferWallExtension, IDisposable
  {
    [Inject] public IOfferWallKeyProvider KeyProvider { get; set; }

    /// <summary>
    /// Work deferred until connection; HandleConnectSuccess runs these in order and then clears the
    /// list.
    /// </summary>
    private readonly List<Action> _delayInvokes = new List<Action>();
    private readonly List<Action<string, int>> _rewardHandlers = new List<Action<string, int>>();

    /// <summary>
    /// One SDK placement per name, created once and reused.
    /// </summary>
    private readonly Dictionary<string, TJPlacement> _placements = new Dictionary<string, TJPlacement>();
    /// <summary>
    /// Availability handlers per placement name.
    /// </summary>
    private readonly Dictionary<string, List<Action<bool>>> _triggers = new Dictionary<string, List<Action<bool>>>();
    /// <summary>
    /// Rewards that arrived while no reward handler was registered; RewardHandler flushes them.
    /// </summary>
    private readonly List<(string, int)> _rewardCollector = new List<(string, int)>();
    /// <summary>
    /// Balance read before spending, kept so the spend response dispatches it. Example: a balance
    /// of 120 sends SpendCurrency(120), and the spend response then deploys 120, not the balance it
    /// reports.
    /// </summary>
    private int _spendBalance = 0;
    /// <summary>
    /// Set by TryGetCurrency so it sends no further balance request until a spend response or spend
    /// failure resets it.
    /// </summary>
    private bool _processedGetReward = false;
    private bool _disposed;

    [PostConstruct]
    public void PostConstruct()
    {
      Tapjoy.OnConnectSuccess += HandleConnectSuccess;
      Tapjoy.OnConnectFailure += HandleConnectFailure;

      TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
      TJPlacement.OnRewardRequest += HandleOnRewardRequest;

      TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
      TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
      TJPlacement.OnContentReady += HandlePlacementContentReady;
      TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;

      TJPlacement.OnVideoStart += HandlerVideoStartHandler;
      TJPlacement.OnVideoError += HandlerVideoErrorHandler;
      TJPlacement.OnVideoComplete += HandlerVideoCompleteHandler;

      Tapjoy.OnAwardCurrencyResponse += HandleAwardCurrencyResponse;
      Tapjoy.OnAwardCurrencyResponseFailure += HandleAwardCurrencyResponseFailure;

      Tapjoy.OnSpendCurrencyResponse += OnSpendCurrencyResponse;
      Tapjoy.OnSpendCurrencyResponseFailure += OnSpendCurrencyResponseFailure;

      Tapjoy.OnGetCurrencyBalanceResponse += OnGetCurrencyBalanceResponse;
      Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleAwardCurrencyResponseFailure;

      Tapjoy.OnEarnedCurrency += OnEarnedCurrency;

      // Once connected, the connect-success event is not awaited, so the handler runs directly to
      // flush deferred work and read the balance.
      if (Tapjoy.IsConnected)
      {
        HandleConnectSuccess();
        return;
      }

      Tapjoy.Connect(KeyProvider.OfferWallSDKKey);
    }
    
    private void OnEarnedCurrency(string currencyName, int balance)
    {
      Debug.Log($"[{this}] OnEarnedCurrency Currency[{currencyName} : {balance}]");
    }

    private void HandleAwardCurrencyResponse(string currencyName, int balance) {
      Debug.Log($"[{this}] HandleAwardCurrencyResponse Currency[{currencyName} : {balance}]");
    }
    
    private void OnSpendCurrencyResponse(string currencyName, int balance)
    {
      Debug.Log($"[{this}] OnSpendCurrencyResponse Currency[{currencyName} : {balance}]");

      // Uses the stored _spendBalance rather than this event's balance argument.
      DeployCurrencyReward(currencyName, _spendBalance);

      _spendBalance = 0;
      _processedGetReward = false;
    }

    private void OnSpendCurrencyResponseFailure(string code) {
      _spendBalance = 0;
      _processedGetReward = false;

      Debug.LogError($"[{this}] HandleAwardCurrencyResponseFailure code : {code}");
    }

    private void OnGetCurrencyBalanceResponse(string currencyName, int balance) {
      Debug.Log($"[{this}] OnGetCurrencyBalanceResponse Currency[{currencyName} : {balance}]");

      // Stored before spending; a balance of zero sends no spend request.
      _spendBalance = balance;
      
      if(balance > 0)
        Tapjoy.SpendCurrency(balance);
    }

    private void HandleAwardCurrencyResponseFailure(string code) {
      Debug.LogError($"[{this}] HandleAwardCurrencyResponseFailure code : {code}");
    }

    private void OnGetCurrencyBalanceResponseFailure(string code) {
      Debug.LogError($"[{this}] HandleAwardCurrencyResponseFailure code : {code}");
    }

    private void HandlerVideoStartHandler(TJPlacement placement)
    {
      Debug.Log($"[{this}] HandlerVideoStartHandler [{placement.GetName()}]");
    }

    private void HandlerVideoErrorHandler(TJPlacement placement, string code)
    {
      DispatchAvailableToHandlers(placement.GetName());
      Debug.LogError($"[{this}] HandlerVideoErrorHandler [{placement.GetName()}] code:{code}");
    }

    /// <summary>
    /// A finished video changes availability, so handlers are told again.
    /// </summary>
    private void HandlerVideoCompleteHandler(TJPlacement placement)
    {
      DispatchAvailableToHandlers(placement.GetName());
      Debug.Log($"[{this}] HandlerVideoCompleteHandler [{placement.GetName()}]");
    }

    /// <summary>
    /// Returns false when connected so the caller proceeds now; otherwise queues the action and
    /// returns true so the caller stops.
    /// </summary>
    private bool AddActionAfterConnected(Action action)
    {
      if (Tapjoy.IsConnected)
        return false;

      _delayInvokes.Add(action);

      return true;
    }

    /// <summary>
    /// An existing placement only re-requests content when it has none ready. A new one needs a
    /// connection, so creation is deferred until then; each name is added to _placements once.
    /// </summary>
    public void ActivatePlacement(string placement)
    {
      if (_placements.TryGetValue(placement, out var offerWallPlacement))
      {
        if (!offerWallPlacement.IsContentAvailable())
          offerWallPlacement.RequestContent();

        return;
      }

      if (AddActionAfterConnected(() =>
      {
        ActivatePlacement(placement);
      }))
        return;

      offerWallPlacement = TJPlacement.CreatePlacement(placement);
      _placements.Add(placement, offerWallPlacement);
      offerWallPlacement.RequestContent();
      Debug.Log($"[{this}] RequestContent [{placement}]");
    }

    /// <summary>
    /// A handler equal to one already registered is not added twice. It is called at once with the
    /// current availability, which is false until the placement has been created.
    /// </summary>
    public void AddAvailableTrigger(string placement, Action<bool> availableHandler)
    {
      if (_triggers.TryGetValue(placement, out var availableHandlers))
      {
        if (availableHandlers.All(action => action != availableHandler))
          availableHandlers.Add(availableHandler);
      }
      else
      {
        _triggers.Add(placement, new List<Action<bool>>() {availableHandler});
      }

      availableHandler.Invoke(Available(placement));
    }

    public void RemoveAvailableTrigger(string placement, Action<bool> availableHandler)
    {
      // The placement's list remains even when it becomes empty.
      if (_triggers.TryGetValue(placement, out var availableHandlers))
      {
        availableHandlers.Remove(availableHandler);
      }
    }

    /// <summary>
    /// When content is not ready, handlers are told it is unavailable instead of anything being
    /// shown.
    /// </summary>
    public void Show(string placement)
    {
      if (Available(placement))
      {
        _placements[placement].ShowContent();
      }
      else
      {
        DispatchAvailableToHandlers(placement);
      }
    }

    /// <summary>
    /// Registering a handler flushes all held rewards to every handler registered so far; amounts
    /// of zero or less are dropped during dispatch.
    /// </summary>
    public void RewardHandler(Action<string, int> handler)
    {
      _rewardHandlers.Add(handler);

      if (_rewardCollector.Count <= 0)
        return;

      foreach (var (item, amount) in _rewardCollector)
      {
        DispatchRewardToHandlers(item, amount);
      }

      _rewardCollector.Clear();
    }

    /// <summary>
    /// Unlike TryGetCurrency, this does not check or set _processedGetReward.
    /// </summary>
    public void UpdateBalance()
    {
      if (Tapjoy.IsConnected)
        Tapjoy.GetCurrencyBalance();
    }


    /// <summary>
    /// False when no placement of that name has been created yet.
    /// </summary>
    private bool Available(string placement)
    {
      return _placements.TryGetValue(placement, out var offerWallPlacement) && offerWallPlacement.IsContentAvailable();
    }

    private void HandlePlacementRequestSuccess(TJPlacement tjPlacement)
    {
      Debug.Log($"[{this}] HandlePlacementRequestSuccess {tjPlacement.GetName()} ");
      DispatchAvailableToHandlers(tjPlacement.GetName());
    }

    private void HandlePlacementRequestFailure(TJPlacement tjPlacement, string errorCode)
    {
      Debug.LogWarning($"[{this}] PlacementRequestFailure :{tjPlacement.GetName()} code: {errorCode}");
      DispatchAvailableToHandlers(tjPlacement.GetName());
    }

    /// <summary>
    /// Iterates a snapshot so handlers may remove themselves; the Contains check skips handlers
    /// removed earlier in the same pass, and caught exceptions let the rest still run.
    /// </summary>
    private void DispatchAvailableToHandlers(string placement)
    {
      if (!_triggers.TryGetValue(placement, out var availableHandlers))
      {
        return;
      }

      foreach (var action in availableHandlers.ToArray())
      {
        if (!availableHandlers.Contains(action))
          continue;
        
        try
        {
          action.Invoke(Available(placement));
        }
        catch (Exception e)
        {
          Debug.LogError($"[{this}] {e}");
        }
      }
    }

    private void HandlePlacementContentReady(TJPlacement tjPlacement)
    {
      Debug.Log($"[{this}] HandlePlacementContentReady [{tjPlacement.GetName()}]");
      DispatchAvailableToHandlers(tjPlacement.GetName());
    }

    private void HandlePlacementContentDismiss(TJPlacement tjPlacement)
    {
      Debug.Log($"[{this}] HandlePlacementContentDismiss [{tjPlacement.GetName()}]");
      DispatchAvailableToHandlers(tjPlacement.GetName());
    }

    private void HandleConnectFailure()
    {
      Debug.LogWarning($"[{this}] Connect failure");
    }

    private void HandleOnPurchaseRequest(TJPlacement placement, TJActionRequest request, string productId)
    {
      Debug.Log($"[{this}] HandleOnPurchaseRequest > " + productId);
      // The request is completed with no further handling here.
      request.Completed();
    }

    /// <summary>
    /// Held in _rewardCollector when no handler is registered yet, so the amount is not lost.
    /// </summary>
    private void DeployCurrencyReward(string currency, int amount)
    {
      if (_rewardHandlers.Count > 0)
      {
        DispatchRewardToHandlers(currency, amount);
        return;
      }

      _rewardCollector.Add((currency, amount));
    }

    private void DispatchRewardToHandlers(string item, int amount)
    {
      // Zero or negative amounts are not dispatched.
      if (amount <= 0)
        return;

      _rewardHandlers.ForEach(handler =>
      {
        // Each handler is isolated, so one throwing does not stop the others.
        try
        {
          handler.Invoke(item, amount);
        }
        catch (Exception e)
        {
          Debug.LogWarning($"[{this}] {e}");
        }
      });

      // The amount was already spent on Tapjoy before the spend response brought it here; other
      // currencies than Coins only log a warning.
      switch (item)
      {
        case "Coins":
          return;
      }
      Debug.LogWarning($"[{this}] unsupported currency {item}");
    }

    private void HandleOnRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
    {
      Debug.Log($"[{this}] HandleOnRewardRequest Item [{itemId} : {quantity}]");
      // Acknowledged only; currency arrives through the balance and spend flow instead.
      request.Completed();
    }

    private void TryGetCurrency()
    {
      if (_processedGetReward)
        return;

      _processedGetReward = true;
      Tapjoy.GetCurrencyBalance();
    }

    /// <summary>
    /// Deferred placement activations run before the balance request.
    /// </summary>
    private void HandleConnectSuccess()
    {
      foreach (var action in _delayInvokes)
      {
        action?.Invoke();
      }

      _delayInvokes.Clear();

      TryGetCurrency();
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
      // Only the first call releases anything; later calls return here.
      if (_disposed)
      {
        return;
      }

      if (disposing)
      {
        ReleaseUnmanagedResources();
      }

      _disposed = true;
    }

    /// <summary>
    /// After this, SDK events no longer reach this instance, and placements, handlers and held
    /// rewards are forgotten.
    /// </summary>
    private void ReleaseUnmanagedResources()
    {
      Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
      Tapjoy.OnConnectFailure -= HandleConnectFailure;
      
      TJPlacement.OnPurchaseRequest -= HandleOnPurchaseRequest;
      TJPlacement.OnRewardRequest -= HandleOnRewardRequest;
      
      TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
      TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
      TJPlacement.OnContentReady -= HandlePlacementContentReady;
      TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
      
      TJPlacement.OnVideoStart -= HandlerVideoStartHandler;
      TJPlacement.OnVideoError -= HandlerVideoErrorHandler;
      TJPlacement.OnVideoComplete -= HandlerVideoCompleteHandler;

      Tapjoy.OnAwardCurrencyResponse -= HandleAwardCurrencyResponse;
      Tapjoy.OnAwardCurrencyResponseFailure -= HandleAwardCurrencyResponseFailure;

      Tapjoy.OnSpendCurrencyResponse -= OnSpendCurrencyResponse;
      Tapjoy.OnSpendCurrencyResponseFailure -= OnSpendCurrencyResponseFailure;

      Tapjoy.OnGetCurrencyBalanceResponse -= OnGetCurrencyBalanceResponse;
      Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleAwardCurrencyResponseFailure;

      Tapjoy.OnEarnedCurrency -= OnEarnedCurrency;
      
      _triggers.Clear();
      _placements.Clear();
      _delayInvokes.Clear();
      _rewardHandlers.Clear();
      _rewardCollector.Clear();
    }
  }
}

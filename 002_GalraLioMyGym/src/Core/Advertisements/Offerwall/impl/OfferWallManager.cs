/*
 * Creates and drives one offer wall extension of type TExtension. Calls to AddListener,
 * RemoveListener and RewardModifierProvider made before Prepare are queued as closures and
 * replayed once Prepare has built and injected the extension. Prepare then wires the triggers of
 * each enabled config, and when every trigger of a config reports it has fired, that config's
 * placement is activated on the extension. If TimeForUpdateBalance is positive, a coroutine asks
 * the extension to refresh the balance at that interval unless UpdateGuard returns true.
 * DisposeExtension undoes the triggers, the coroutine and the extension, so Prepare can build a
 * fresh one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Advertisements.Offerwall.api;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.Triggers;
using strange.extensions.injector.api;
using UnityEngine;
using Debug = GalraLio.Debug;

// ReSharper disable once CheckNamespace

namespace GalraLio.MyGym.Core.Advertisements.Offerwall.impl
{
  public class OfferWallManager<TExtension> : IOfferWallManager
    where TExtension : class, IOfferWallExtension, new()
  {
    [Inject] public DataTables DataTables { get; set; }
    [Inject] public IInjectionBinder Binder { get; set; }
    [Inject(("Global"))] public ICoroutineProvider Coroutiner { get; set; }
    /// <summary>
    /// Read by Prepare, so it must be set first; zero or below means the balance is never polled.
    /// </summary>
    public float TimeForUpdateBalance { private get; set; }

    /// <summary>
    /// Returning true skips one poll; null means no poll is skipped.
    /// </summary>
    public Func<bool> UpdateGuard { private get; set; }

    private TExtension _extension;
    /// <summary>
    /// Empty until Prepare, so OnConditionTriggered and DisposeExtension loop over nothing before
    /// then.
    /// </summary>
    private OfferWallConfig[] _configs  = new OfferWallConfig[0];
    private readonly List<Action> _autoSetupActions = new List<Action>();
    private IEnumerator _updateCoroutine;

    public void Prepare()
    {
      // Makes Prepare run once per extension, so triggers are not subscribed twice.
      if (_extension != null)
        return;

      _extension = new TExtension();
      Binder.injector.Inject(_extension);

      // Runs after _extension is set, so each replayed call passes Setup and reaches the extension
      // instead of being queued again.
      _autoSetupActions.ForEach(setupAction =>
      {
        setupAction();
      });
      _autoSetupActions.Clear();


      // Disabled configs are dropped here; their triggers are never prepared, checked or disposed.
      _configs = DataTables.offerWallConfigs.Where(config => config.Enabled).ToArray();

      foreach (var config in _configs)
      {
        config.Conditions.ForEach(trigger =>
        {
          trigger.Prepare(Binder);
          trigger.Triggered += OnConditionTriggered;
        });
        // All triggers of a config are subscribed before any is checked, so a Triggered event
        // raised during Check finds OnConditionTriggered already attached.
        config.Conditions.ForEach(trigger => {
          trigger.Check();
        });
      }
      
      if(TimeForUpdateBalance <= 0)
        return;
      
      _updateCoroutine = UpdateBalanceCoroutine(TimeForUpdateBalance);
      Coroutiner.StartCoroutine(_updateCoroutine);
    }

    public void Show(string placement)
    {
      _extension?.Show(placement);
    }

    /// <summary>
    /// If the extension does not exist yet, Setup stores this call with the same arguments and
    /// Prepare re-runs it later.
    /// </summary>
    public void AddListener(string placement, Action<bool> availableHandler)
    {
      if (Setup(
        () => { AddListener(placement, availableHandler); }))
      {
        _extension.AddAvailableTrigger(placement, availableHandler);
      }
    }

    public void RemoveListener(string placement, Action<bool> availableHandler)
    {
      if (Setup(
        () => { RemoveListener(placement, availableHandler); }))
      {
        _extension.RemoveAvailableTrigger(placement, availableHandler);
      }
    }

    public void RewardModifierProvider(Action<string, int> handler)
    {
      if (Setup(
        () => { RewardModifierProvider(handler); }))
      {
        _extension.RewardHandler(handler);
      }
    }

    public void DisposeExtension()
    {
      // Cleared first, so calls queued before an unprepared dispose are not replayed by a later
      // Prepare.
      _autoSetupActions.Clear();

      if (_extension == null)
        return;
      
      foreach (var config in _configs)
      {
        config.Conditions.ForEach(trigger =>
        {
          trigger.Triggered -= OnConditionTriggered;
          trigger.Dispose();
          
          Binder.injector.Uninject(trigger);
        });
      }

      if (_updateCoroutine != null)
      {
        // A failure to stop the coroutine is only logged, so disposal of the extension still goes
        // ahead.
        try
        {
          Coroutiner?.StopCoroutine(_updateCoroutine);
        }
        catch (Exception exception)
        {
          Debug.LogWarning($"[{this}] {exception}");
        }

        _updateCoroutine = null;
      }

      // Nulling the field lets Show become a no-op and lets a later Prepare build a new extension.
      Binder.injector.Uninject(_extension);
      _extension.Dispose();
      _extension = null;
    }

    /// <summary>
    /// Returns true when the extension exists; otherwise queues the action and returns false so the
    /// caller skips its body.
    /// </summary>
    private bool Setup(Action setupAction)
    {
      if (_extension != null)
        return true;

      _autoSetupActions.Add(setupAction);
      return false;
    }

    private IEnumerator UpdateBalanceCoroutine(float time)
    {
      while (Coroutiner != null)
      {
        // The wait comes first, so with TimeForUpdateBalance 60 the first UpdateBalance happens 60
        // seconds after Prepare.
        yield return new WaitForSeconds(time);

        if(UpdateGuard?.Invoke() ?? false)
          continue;
        
        _extension?.UpdateBalance();
      }
    }

    /// <summary>
    /// Any firing rechecks every config. A config with two triggers is skipped after the first
    /// fires and activated after the second, once both report HasTriggered; its triggers are then
    /// disposed and unsubscribed. A config with no conditions passes All and is activated on any
    /// firing.
    /// </summary>
    private void OnConditionTriggered()
    {
      foreach (var config in _configs)
      {
        if(!config.Conditions.All(trigger => trigger.HasTriggered))
          continue;
        
        foreach (var trigger in config.Conditions)
        {
          trigger.Dispose();
          trigger.Triggered -= OnConditionTriggered;
        }

        _extension.ActivatePlacement(config.Placement);
      }
    }
  }
}

/*
 * Delivers offer wall rewards by opening a reward window with that many coins, or banks them when
 * CollectGuard returns true or a reward window is already present. Banked rewards are summed per
 * item and kept in PlayerPrefs under "OfferWallReward" as a JSON map. PostConstruct loads that map
 * and starts a coroutine that every 30 seconds empties it, saves the empty map, and feeds each
 * entry back through RewardHandler, which banks it again if delivery is still blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.OfferWall;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.Utils;
using strange.extensions.injector.api;
using UnityEngine;
using Object = UnityEngine.Object;

// ReSharper disable once CheckNamespace

namespace GalraLio.MyGym.Core.Advertisements.Offerwall.impl
{
  public class OfferWallRewarder
  {
    [Inject(("Global"))] public ICoroutineProvider Coroutiner { get; set; }
    [Inject] public IInjectionBinder Binder { get; set; }
    [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
    /// <summary>
    /// Maps item name to pending amount; saved to PlayerPrefs after every change so it survives
    /// restarts.
    /// </summary>
    private Dictionary<string, int> _rewards = new Dictionary<string, int>();

    public Func<bool> CollectGuard { private get; set; }

    [PostConstruct]
    public void PostConstruct()
    {
      // The "{}" default gives an empty map on first run.
      var data = PlayerPrefs.GetString("OfferWallReward", "{}");
      _rewards = JsonConvert.DeserializeObject<Dictionary<string, int>>(data);

      Coroutiner.StartCoroutine(UpdateBalanceCoroutine(30));
    }

    private IEnumerator UpdateBalanceCoroutine(float time)
    {
      while (Coroutiner != null)
      {
        yield return new WaitForSeconds(time);

        if (_rewards.Count <= 0)
          continue;
        
        // A copy is taken and storage cleared before dispatch, so entries that RewardHandler banks
        // again land in a fresh map and are saved anew.
        var rewards = _rewards.ToArray();
        _rewards.Clear();
        
        PlayerPrefs.SetString("OfferWallReward", JsonConvert.SerializeObject(_rewards));
        PlayerPrefs.Save();

        foreach (var reward in rewards)
        {
          RewardHandler(reward.Key, reward.Value);
        }

      }
    }

    /// <summary>
    /// Example: 50 pending for "Coins" while the window is open, and 30 arrives, so 80 is stored.
    /// When neither condition holds, the window opens for this amount alone.
    /// </summary>
    public void RewardHandler(string item, int amount)
    {
      if (( CollectGuard?.Invoke() ?? false) 
          || Object.FindObjectOfType<OfferWallRewardWindowViewModel>() != null) {
        if(_rewards.TryGetValue(item, out var sumRewards)) {
          amount += sumRewards;
        }

        _rewards[item] = amount;

        PlayerPrefs.SetString("OfferWallReward", JsonConvert.SerializeObject(_rewards));
        PlayerPrefs.Save();
        return;
      }

      // The window always gets Coins, whatever the item name.
      var inAppItem = new OfferWallItem(new List<ICurrency>() {CurrencyExt.Of<Coins>(amount)});
      Binder.injector.Inject(inAppItem);
      WindowWithOptionsRequest.Dispatch(new OfferWallReward(), new OfferWallRewardWindowOptions {Item = inAppItem});
    }
  }
}

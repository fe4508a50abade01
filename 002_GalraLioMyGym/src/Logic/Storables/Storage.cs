/*
 * Tracks the player's stored resources against a capacity and exposes the checks and changes other
 * systems need: whether resources fit, what is short, and the premium-currency price of a
 * shortfall. All counts and capacity figures are read from a single StorageData object, which is
 * built by InitDefaultData or Deserialize and is null until one of them runs. Every successful add
 * or spend requests a save on this frame, raises a static StorageUpdatedEvent with count, capacity
 * and ratio, and then dispatches StorageUpdated. StorageStub implements the same interface with
 * empty or refusing answers.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Utils;
using GalraLio.MyGym.Data;
using static GalraLio.MyGym.Data.BalanceData.StorageBalance;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Storables
{
    public class Storage : LogicComponent, IStorage, IPersistent<StorageSaveModel>
    {
        [Inject]
        public IWallet Wallet { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }
        
        [Inject]
        public StorageUpdatedSignal StorageUpdated { get; set; }
		public bool IsFull => Capacity <= CountTotal;


		/// <summary>
		/// True whenever there is free space; once full, collecting depends on OverCapActivator,
		/// which is consulted only in that case and treated as refusal when unset.
		/// </summary>
		public bool CanCollect => !IsFull || IsFull && OverCapActivator != null && OverCapActivator();

		public int Capacity => data.capacity;
        
        /// <summary>
        /// Clamped so an over-filled storage reports 0 rather than a negative number, e.g. capacity
        /// 100 with 120 stored gives 0.
        /// </summary>
        public int CapacityAvailable => Math.Max(Capacity - CountTotal, 0);

        public int CountTotal => data.countTotal;

        public float CapacityRatio => data.capacityRatio;

        public bool CanUpgrade => data.canUpdgrade;

        public int CapacityNext => data.capacityNext;

        public Cost CapacityUpgradeCost => data.capacityUpgradeCost;

        /// <summary>
        /// The setter is public but the getter is private, so only this class can evaluate the
        /// callback.
        /// </summary>
        public Func<bool> OverCapActivator { private get; set; }

        public Dictionary<StorableType, int> Storables => data.resources;

        private StorageData data;

        /// <summary>
        /// Needs every type to have a storage balance entry and the summed amounts to fit in the
        /// free space. For example, with capacity 100, 90 stored and a request of {A:5, B:6}, the
        /// sum is 11 and the free space is 10, so the result is false.
        /// </summary>
        public bool CanAcceptResourcesCompletely(Dictionary<StorableType, int> requiredResources)
        {
            // An empty request is accepted even when the storage cannot collect, because this
            // returns before that check.
            if (!requiredResources.Any())
            {
                return true;
            }

            int requiredResourceCapacity = 0;
            // When the storage cannot collect, this returns false before any capacity check is
            // made.
            if (!CanCollect)
            {
                return false;
            }

            foreach (KeyValuePair<StorableType, int> pair in requiredResources)
            {
                // Resources without a balance entry make the whole request fail, even if the
                // others would fit.
                if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(pair.Key, out ResourceBalance balance))
                {
                    Debug.LogWarningFormat("Cannot accept resource to storage: {0}, balance data inavailable or resource is disabled.", pair.Key);
                    return false;
                }

                requiredResourceCapacity += pair.Value;
            }

            // This is not clamped like CapacityAvailable, so an over-filled storage gives a
            // negative value and any non-empty request fails.
            var availableCapacity = Capacity - CountTotal;
            return requiredResourceCapacity <= availableCapacity;
        }

        public int GetResourcesCount(StorableType type)
        {
            return data.GetResourcesCount(type);
        }

        /// <summary>
        /// Adds up the premium-currency value of everything the player lacks for the price and
        /// returns it as a bucks-only Cost. That covers missing resources, non-coin currencies
        /// short in the wallet, optionally missing coins, and the full bucks part when the price is
        /// bucks-only.
        /// </summary>
        public Cost GetExtraBucksPrice(ItemPrice cost, [CanBeNull] Dictionary<StorableType, int> outlackRes = null, bool includeCoins = true)
        {
            int extraBucksAmount = 0;

            foreach (Resource res in cost.Resources)
            {
                StorableType resId = res.Type;
                int amount = res.Amount;
                int availableResAmount = GetResourcesCount(resId);
                // Only a positive shortfall counts; resources the player already holds enough of
                // add nothing.
                int requiredAmount = amount - availableResAmount;
                if (requiredAmount > 0)
                {
                    SportResourceConfig resConfig =
                        DataTables.instance.sportResources.FirstOrDefault(r => r.Id == resId);

                    if (resConfig != null)
                    {
                        extraBucksAmount += resConfig.Bucks;
                    }
                    else
                    {
                        extraBucksAmount += CurrencyExchange.PriceInFitbucks(resId)*requiredAmount;
                    }
                    
                    // Dictionary.Add throws if the key is already present, so a passed dictionary
                    // must not already contain these resource types.
                    outlackRes?.Add(res.Type, requiredAmount);
                    
                }
            }

            foreach (var currency in cost.Currencies.Where(currency => currency.Type != CurrencyType.Coins))
            {
                if (currency.Amount > Wallet.GetAmountOf(currency.Type))
                {
                    var diff = currency.Amount - Wallet.GetAmountOf(currency.Type);
                    // Rounded up per currency, e.g. a rate of 0.5 and a shortfall of 3 gives
                    // ceil(1.5) = 2.
                    extraBucksAmount += Mathf.CeilToInt(currency.BucksExchangeRate * diff);
                }
            }

            var coinCost = cost.Coins();
            if (coinCost != null && includeCoins && coinCost.Amount > Wallet.GetAmountOf(CurrencyType.Coins))
            {
                int requiredCoinAmount = coinCost.Amount - Wallet.GetAmountOf(CurrencyType.Coins);
                extraBucksAmount += CurrencyExchange.CoinsToFitBucks(requiredCoinAmount);
            }

            // Bucks are not compared with the wallet here; the whole bucks amount is added on top
            // of any shortfall conversions.
            if (cost.IsBucksOnly())
            {
                extraBucksAmount += cost.FitBucks().Amount;
            }

            return new Cost(Cost.CostType.BucksOnly, extraBucksAmount, 0);
        }

        /// <summary>
        /// Takes count units of one type and reports whether it did. Without force, a count above
        /// the amount held is refused with no change and no events.
        /// </summary>
        public bool SpendResource(StorableType id, SpendingInfo info, int count = 1, bool force = false, bool buyWithConvertion = false)
        {
            const string defaultAnalyticsEventName = "GameRes";
            var buyWithConversionEventName = "GameRes";

            // Absent types are refused even with force; only a conversion purchase still reports
            // analytics on this path.
            if (!data.resources.ContainsKey(id))
            {
                if (buyWithConvertion) UserSpentSomething.Dispatch(buyWithConversionEventName, count, info);
                return false;
            }

            int current = data.resources[id];
            int required = count;

            if (current < required && !force)
            {
                return false;
            }

            data.resources[id] = current - count;
            // With force the count can fall to zero or below, and the entry is then removed so
            // Storables holds no empty types.
            if (data.resources[id] <= 0)
            {
                data.resources.Remove(id);
            }

            string eventName = buyWithConvertion ? buyWithConversionEventName : defaultAnalyticsEventName;

            // The save request comes first, then the static capacity event, analytics, and finally
            // the signal for injected listeners.
            SaveRequested.Dispatch(SaveType.OnThisFrame);
            StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>.Send(CountTotal, Capacity, CapacityRatio);
            UserSpentSomething.Dispatch(eventName, count, info);
            StorageUpdated.Dispatch();
            return true;
        }

        /// <summary>
        /// Zero or negative values count as success without touching data or sending events.
        /// Unknown types are logged and refused.
        /// </summary>
        public bool AddResource(StorableType id, int value, bool force, SpendingInfo info)
        {
            if (value <= 0)
            {
                return true;
            }

            if (!DataTables.instance.balanceData.Storage.Resources
                .TryGetValue(id, out ResourceBalance balance))
            {
                Debug.LogErrorFormat("Trying to add wrong resource to storage: {0}, balance data inavailable or resource is disabled.", id);
                return false;
            }

            // Force skips the capacity check, and CanCollect is true whenever any space is free,
            // so one call can take the count past Capacity.
            if (force || CanCollect)
            {
                data.Add(id, value);
            }
            else
            {
                if (IsFull)
                {
                    return false;
                }

                var capacityAvailable = Capacity - CountTotal;
                if (value <= capacityAvailable)
                {
                    data.Add(id, value);
                }
                else
                {
                    data.Add(id, Mathf.FloorToInt(capacityAvailable));
                    Debug.LogWarning("Added resource partially");
                }

            }

            SaveRequested.Dispatch(SaveType.OnThisFrame);
            // Analytics receive the requested value and the category taken from the resource's
            // balance entry.
            UserGainedSomething.Dispatch(balance.category, value, info, false);
            var capacityRatio = CapacityRatio;
            StaticEvent<StorageUpdatedEvent.Delegate, int, int, float>.Send(CountTotal, Capacity, capacityRatio);
            StorageUpdated.Dispatch();
            return true;
        }

        /// <summary>
        /// Pays the upgrade cost through the player profile, then raises the capacity index and
        /// logs the new index with the player's level.
        /// </summary>
        public bool BuyNextUpgrade()
        {
            int _;
            var success = PlayerProfile.SpendMoney(CapacityUpgradeCost.ToItemPrice(), new SpendingInfo("Storage", "Expand"), out _, true, false);
            
            if(success)
            {
                IncreaseCapacity();
                Analytics.GameEvent("Storage Expand",
                    new GameEventParam("Level", PlayerProfile.level),
                    new GameEventParam("Expand level", data.capacityIdx));
                StorageUpdated.Dispatch();
            }

            return success;
        }

        /// <summary>
        /// Returns only the types the storage cannot fully cover, each with the missing amount. For
        /// example, a request of {A:5, B:3} against {A:2} gives {A:3, B:3}, and a type already held
        /// in full is left out.
        /// </summary>
        public Dictionary<StorableType, int> GetResourcesShortage(Dictionary<StorableType, int> requiredResources)
        {
            return requiredResources
                .Where(requiredResource => data.resources.ContainsKey(requiredResource.Key) ? data.resources[requiredResource.Key]  < requiredResource.Value : true )
                .Select(requiredResource => new KeyValuePair<StorableType, int>(
                    requiredResource.Key,
                    !data.resources.ContainsKey(requiredResource.Key)
                        ? requiredResource.Value
                        : requiredResource.Value - data.resources[requiredResource.Key]))
                .ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// An empty request returns true; it stops at the first type whose request exceeds its held
        /// count.
        /// </summary>
        public bool CanSpendResources(Dictionary<StorableType, int> resources)
        {
            foreach (var res in resources)
            {
                var resAmount = GetResourcesCount(res.Key);

                if (res.Value > resAmount)
                    return false;
            }

            return true;
        }

        private void IncreaseCapacity()
        {
            // The index is only advanced when CanUpgrade allows; otherwise it logs an error and
            // leaves data unchanged.
            if (CanUpgrade)
            {
                data.capacityIdx++;
            }
            else
            {
                Debug.LogError("Can't upgrade storage");
            }
        }

        #region IPersistent

        public Priority LoadPriority => Priority.Simple;

        public void OnPreLoad()
        { }

        public void OnLoaded(bool success)
        { }

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        { }

        public void OnLoadSkipped()
        { }

        /// <summary>
        /// Replaces any current data with a fresh StorageData, discarding stored resources.
        /// </summary>
        public void InitDefaultData()
        {
            data = new StorageData();
        }

        public StorageSaveModel Serialize()
        {
            return data.Serialize();
        }

        /// <summary>
        /// Always reports success; the whole state is rebuilt from the save model.
        /// </summary>
        public bool Deserialize(StorageSaveModel save)
        {
            data = new StorageData(save);
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Null-object storage: it holds nothing, refuses every spend, add and upgrade, and quotes a
    /// fixed 10000-bucks extra price.
    /// </summary>
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class StorageStub : IStorage
    {
        public bool IsFull { get; }

        public bool CanCollect { get; }

        public int Capacity { get; }

        public int CapacityNext { get; }

        public bool CanUpgrade { get; }

        public int CapacityAvailable { get; }

        public int CountTotal { get; }

        public float CapacityRatio { get; }

        public Cost CapacityUpgradeCost { get; }

        public Func<bool> OverCapActivator { get; set; }

        /// <summary>
        /// A new empty dictionary is created on each read, so anything a caller adds to it is not
        /// kept.
        /// </summary>
        public Dictionary<StorableType, int> Storables => new Dictionary<StorableType, int>();

        public bool BuyNextUpgrade() => false;

        public bool CanAcceptResourcesCompletely(Dictionary<StorableType, int> requiredResources) => false;
        
        public int GetResourcesCount(StorableType type) => 0;

        public Cost GetExtraBucksPrice(ItemPrice cost, Dictionary<StorableType, int> outlackRes = null, bool includeCoins = true) => new Cost(Cost.CostType.BucksOnly, 10000, 0);

        public bool SpendResource(StorableType id, SpendingInfo info, int count = 1, bool force = false, bool buyWithConvertion = false) => false;

        public bool AddResource(StorableType id, int value, bool force, SpendingInfo info) => false;

        public Dictionary<StorableType, int> GetResourcesShortage(Dictionary<StorableType, int> requiredResources) 
            => new Dictionary<StorableType, int>();

        public bool CanSpendResources(Dictionary<StorableType, int> resources) => false;
    }
}

using System;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Storables
{
    /// <summary>
    /// The player's storage of sport resources: it holds up to Capacity items in total, refuses
    /// more unless forced, and releases what is spent.
    /// </summary>
    public interface IStorage
    {
        bool IsFull { get; }
        bool CanCollect { get; }
        int Capacity { get; }
        int CapacityNext { get; }
        bool CanUpgrade { get; }
        int CapacityAvailable { get; }
        int CountTotal { get; }
        float CapacityRatio { get; }
        Cost CapacityUpgradeCost { get; }
        Func<bool> OverCapActivator { set; }
        Dictionary<StorableType, int> Storables { get; }

        /// <summary>
        /// Storage gets it from LogicComponent; the empty StorageStub has nothing to prepare.
        /// </summary>
        void Prepare() { }

        bool BuyNextUpgrade();
        bool CanAcceptResourcesCompletely(Dictionary<StorableType, int> requiredResources);
        int GetResourcesCount(StorableType type);
        Cost GetExtraBucksPrice(ItemPrice cost, Dictionary<StorableType, int> outlackRes = null, bool includeCoins = true);
        bool SpendResource(StorableType id, SpendingInfo info, int count = 1, bool force = false, bool buyWithConvertion = false);
        bool AddResource(StorableType id, int value, bool force, SpendingInfo info);
        Dictionary<StorableType, int> GetResourcesShortage(Dictionary<StorableType, int> requiredResources);
        bool CanSpendResources(Dictionary<StorableType, int> resources);
    }
}

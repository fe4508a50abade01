using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.PlayerProfile
{
    /// <summary>
    /// The player's level and gains, and paying and being paid: prices are checked against the
    /// wallet and the storage, and rewards land in them.
    /// </summary>
    public interface IPlayerProfileManager
    {
        int level { get; }
        bool wasFBConnected { get; set; }
        AdvertisementsData adverticementsData { get; }

        void AddPriceAsReward(ItemPrice price, SpendingInfo info, bool forceResourceAdd, bool fx = false);
        void AddResource(StorableType type, int value, SpendingInfo info, bool force);
        void AddExperience(int exp);
        void AddFitPoints(int points);
        int GetFitPointsCount();
        bool CanSpend(ItemPrice cost, bool forceFitBucks = false);
        ItemPrice GetPriceShortage(ItemPrice price);
        ItemPrice GetAvailableAmounts(ItemPrice price);
        bool SpendMoney(ItemPrice price, SpendingInfo info, out int convertedFitBucks, bool spendBucksIfNecessary, bool sendConversionEvent = true);
        bool SpendMoney(ItemPrice price, SpendingInfo info);
        void BuyCurrenciesForBucks(List<ICurrency> currencies, SpendingInfo info, Action onBought, Action onCancel = null);
        Task<bool> PurchaseInAppTransactionAsync(InAppItem item);
        void SendNotEnoughMoneyEvent(ItemPrice price, bool useFitbucks);
    }
}

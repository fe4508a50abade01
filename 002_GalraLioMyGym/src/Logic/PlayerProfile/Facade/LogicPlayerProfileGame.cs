/*
 * Runs the game-side player profile: it turns spending requests into wallet and storage
 * operations, converts missing coins or resources into FitBucks when the caller allows it, and
 * gives rewards through Rewarder. Level-up rewards are built once in PreStart from the player
 * level table. On each level change they are saved as delayed rewards in _delayRewardIds until
 * GiveLevelUpReward or GiveMultiplierLevelUpReward pays them out and clears the map. Start and
 * CleanUp pair the signal subscriptions, and PreStart and CleanUp pair the static profile-updated
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Utils;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.Assertions;
using Resource = GalraLio.MyGym.Data.PlayerProfile.Resource;

namespace GalraLio.MyGym.Logic.PlayerProfile.Facade
{
    public class LogicPlayerProfileGame : LogicPlayerProfileBase
    {
        private ApplicationPausedSignal _applicationPausedSignal;
        private ISocialManager _socialManager;
        private TransactionalSaveRequested _transactionalSaveRequested;
        private IServerApi _serverApi;
        private LogicQuests _logicQuests;
        private InAppTransactionSuccessful _inAppTransactionSuccessful;
        /// <summary>
        /// Maps each id returned by Rewarder.SaveDelayReward to its reward; null means no level-up
        /// reward is waiting to be claimed.
        /// </summary>
        private Dictionary<string, Reward> _delayRewardIds;
        /// <summary>
        /// One Cost per row of the player level table, indexed by level minus one.
        /// </summary>
        protected Cost[] levelUpsReward;

        /// <summary>
        /// Each injected property setter returns early when the same instance is assigned again, so
        /// OnPropertyChanged fires only on a real change.
        /// </summary>
        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal
        {
            get { return _applicationPausedSignal; }
            set
            {
                if (Equals(_applicationPausedSignal, value))
                {
                    return;
                }

                _applicationPausedSignal = value;
                OnPropertyChanged("ApplicationPausedSignal");
            }
        }

        [Inject]
        public ISocialManager SocialManager
        {
            get { return _socialManager; }
            set
            {
                if (Equals(_socialManager, value))
                {
                    return;
                }

                _socialManager = value;
                OnPropertyChanged("SocialManager");
            }
        }

        [Inject]
        public TransactionalSaveRequested TransactionalSaveRequested
        {
            get { return _transactionalSaveRequested; }
            set
            {
                if (Equals(_transactionalSaveRequested, value))
                {
                    return;
                }

                _transactionalSaveRequested = value;
                OnPropertyChanged("TransactionalSaveRequested");
            }
        }

        [Inject]
        public IServerApi ServerApi
        {
            get { return _serverApi; }
            set
            {
                if (Equals(_serverApi, value))
                {
                    return;
                }

                _serverApi = value;
                OnPropertyChanged("ServerApi");
            }
        }

        [Inject]
        public LogicQuests LogicQuests
        {
            get { return _logicQuests; }
            set
            {
                if (Equals(_logicQuests, value))
                {
                    return;
                }

                _logicQuests = value;
                OnPropertyChanged("LogicQuests");
            }
        }

        [Inject]
        public InAppTransactionSuccessful InAppTransactionSuccessful
        {
            get { return _inAppTransactionSuccessful; }
            set
            {
                if (Equals(_inAppTransactionSuccessful, value))
                {
                    return;
                }

                _inAppTransactionSuccessful = value;
                OnPropertyChanged("InAppTransactionSuccessful");
            }
        }

        public override Cost levelUpReward
        {
            // Level 1 reads index 0, so the stored level must be between 1 and the number of table
            // rows or the lookup throws.
            get { return levelUpsReward[persistentData.data.level - 1]; }
        }

        private LevelUpReward RewardConfig
        {
            get { return DataTables.instance.RewardedVideosPlacements.LevelUpReward; }
        }

        public override bool alreadyRateUs
        {
            get { return persistentData.data.alreadyRateUs; }
            set { persistentData.data.alreadyRateUs = value; }
        }
        
        protected override void PreStart()
        {
            base.PreStart();

            // Subscribed here rather than in Start, and removed in CleanUp.
            PlayerProfileUpdatedEvent.Event += OnPlayerProfileUpdatedEvent;
            var rewards = DataTables.instance.playerLevels.Select(x => x.reward).ToArray();
            levelUpsReward = new Cost[rewards.Length];
            // Example: a row with reward 100, an active resource_1 and an inactive resource_2
            // gives a Cost of 100 coins plus one unit of that resource, typed ResourcesAndCoins.
            for (int i = 0; i < rewards.Length; i++)
            {
                var playerLevel = DataTables.instance.playerLevels[i];
                levelUpsReward[i] = new Cost();
                var cost = levelUpsReward[i];
                cost.value = rewards[i];
                var resource = playerLevel.resource_1.AsStorableType();
                if (resource.IsActive)
                {
                    cost.AddResource(resource, 1);
                }
                resource = playerLevel.resource_2.AsStorableType();
                if (resource.IsActive)
                {
                    cost.AddResource(resource, 1);
                }
                // The type is set only after both resource slots are checked, so a row without
                // active resources stays CoinsOnly.
                cost.type = cost.resources.Count > 0 ? Cost.CostType.ResourcesAndCoins : Cost.CostType.CoinsOnly;
            }
        }

        protected override void Start()
        {
            base.Start();
            LevelUpSignal.AddListener(OnLevelChanged);
            ApplicationPausedSignal.AddListener(OnApplicationPausedSignal);
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            LevelUpSignal.RemoveListener(OnLevelChanged);
            ApplicationPausedSignal.RemoveListener(OnApplicationPausedSignal);
            
            PlayerProfileUpdatedEvent.Event -= OnPlayerProfileUpdatedEvent;
        }

        [Obsolete]
        public override void AddPriceAsReward(ItemPrice price, SpendingInfo info, bool forceResourceAdd, bool fx = false)
        {
            var rewardOptions = new List<RewardOptions>();
            var rewards = ConvertPriceToRewards(price, info, forceResourceAdd);
            foreach (var reward in rewards)
            {
                var rewardOption = new RewardOptions
                {
                    Reward = reward,
                };

                // Without fx, the explosion and particle positions are cleared so the reward is
                // granted without visual effects.
                if (!fx)
                {
                    rewardOption.Explosion = OptionalPosition.Empty;
                    rewardOption.Particles = OptionalPosition.Empty;
                }
                
                rewardOptions.Add(rewardOption);
            }

            // Rewarder is called only when the price produced at least one reward.
            if (rewardOptions.Any())
            {
                Rewarder.GiveRewards(rewardOptions);
            }
        }

        private List<Reward> ConvertPriceToRewards(ItemPrice price, SpendingInfo info, bool forceResourceAdd)
        {
            // Currencies come first, then resources; forceResourceAdd is passed to every resource
            // reward.
            var rewards = new List<Reward>();
            foreach (var currency in price.Currencies)
            {
                rewards.Add(new CurrencyReward(currency, info));
            }

            foreach (var resource in price.Resources)
            {
                rewards.Add(new ResourcesReward(resource.Type, resource.Amount, info, forceResourceAdd));
            }

            return rewards;
        }

        public override void AddResource(StorableType type, int value, SpendingInfo info, bool force)
        {
            // An unknown type is logged and dropped, so storage is never touched and no update
            // event is sent.
            if (type.IsUnknown)
            {
                Debug.LogError("Can't add resource None");
                return;
            }

            Storage.AddResource(type, value, force, info);
            PlayerProfileUpdatedEvent.Send();
        }
        
        public override void AddExperience(int exp)
        {
            ExpLevel.AddExp(exp);
        }

        public override void AddFitPoints(int points)
        {
            // The new total is saved and broadcast, then reported by ReportScore, which schedules
            // another same-frame save.
            fitPoints += points;
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            PlayerProfileUpdatedEvent.Send();
            ReportScore();
        }

        public void ReportScore()
        {
            var leaderboard = "YOUR_LEADERBOARD_ID";
            // Only networks that support scores receive the current fitPoints total.
            var networks = SocialManager.GetAll(network => network.SupportsScores);

            foreach (var socialNetwork in networks)
            {
                socialNetwork.ReportScore(fitPoints, leaderboard); 
            }
                             
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        public override bool CanSpend(ItemPrice cost, bool forceFitBucks=false)
        {
            // Forcing FitBucks on a price that is already paid in FitBucks is rejected, so
            // SpendMoney with spendBucksIfNecessary fails for such prices.
            if (cost.IsBucksOnly() && forceFitBucks)
            {
                Debug.LogError("Can't user forceFitBucks == true for Cost.CostType.BucksOnly");
                return false;
            }

            // In forced mode, only the FitBucks balance is compared with the FitBucks that Storage
            // computes for the whole price; the coin and resource balances are not checked here.
            if (forceFitBucks)
            {
                return 
                    Storage.GetExtraBucksPrice(cost, null, true).value 
                    <= 
                    Wallet.GetAmountOf(CurrencyType.FitBucks);
            }

            // Otherwise every currency must be affordable as is and storage must hold every
            // resource; a price that lists the same resource type twice makes ToDictionary throw.
            if (cost.Currencies.Any(currency => !Wallet.CanSpend(currency)))
            {
                return false;
            }

            if (!Storage.CanSpendResources(cost.Resources.ToDictionary(resource => resource.Type, resource => resource.Amount)))
            {
                return false;
            }

            return true;
        }

        public override bool SpendMoney(ItemPrice price, [NotNull] SpendingInfo info, out int convertedFitBucks,
            bool spendBucksIfNecessary, bool sendConversionEvent)
        {
            convertedFitBucks = 0;
            // spendBucksIfNecessary doubles as CanSpend's forceFitBucks, so a price that can be
            // covered by conversion passes the check.
            if (!CanSpend(price, spendBucksIfNecessary))
            {
                SendNotEnoughMoneyEvent(price, spendBucksIfNecessary);
                return false;
            }

            // value accumulates the FitBucks used to cover missing resources and currencies.
            int value = 0;
            if (price.Resources.Any())
            {
                value += SpendResources(price.Resources, spendBucksIfNecessary, info);
            }

            if (price.Currencies.Any())
            {
                foreach (var currency in price.Currencies)
                {
                    int convertedResources;
                    SpendCurrency(currency, info, spendBucksIfNecessary, out convertedResources, 
                        sendConversionEvent);
                    value += convertedResources;
                }
            }

            // When the per-currency conversion events are off, one combined FitBucks spending
            // event is dispatched for the whole conversion.
            if (!sendConversionEvent && value > 0)
            {
                UserSpentSomething.Dispatch(nameof(FitBucks), value, info);
            }

            convertedFitBucks = value;
            return true;
        }

        public override async Task<bool> PurchaseInAppTransactionAsync(InAppItem item)
        {
            var transaction = new Transaction();
            // The purchase is dispatched before the save is requested, so its handlers run first;
            // if the transaction save does not succeed, the item is rolled back and false
            // returned.
            InAppTransactionSuccessful.Dispatch(item);
            TransactionalSaveRequested.Dispatch(transaction);
            await transaction.Wait();
            if (transaction.IsSuccessful)
            {
                return true;
            }
            item.Rollback();
            return false;
        }

        private void OnPlayerProfileUpdatedEvent()
        {
            // Forwards the static event to the base class notification.
            SendPlayerProfileUpdatedEvent();
        }

        public override void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            base.OnPostLoad(timePassedSinceSave, loadTimeUTC);
            // The analytics level is set both after a load and when loading is skipped, so it is
            // known in either case.
            Analytics.SetCurrentLevel(persistentData.data.level);
        }

        public override void OnLoadSkipped()
        {
            base.OnLoadSkipped();
            Analytics.SetCurrentLevel(persistentData.data.level);
        }

        //////////////////////////// PRIVATE //////////////////////////////
        
        /// <param name="sendConversionEvent"> true for shops </param>
        private bool SpendCurrency(ICurrency currency, SpendingInfo info, bool spendBucksIfNecessary,
            out int convertedFitbucks,
             bool sendConversionEvent = true)
        {
            // First case: the wallet covers the full amount. The spend is then broadcast and, when
            // info is given, reported to analytics.
            convertedFitbucks = 0;
            if (Wallet.CanSpend(currency))
            {
                Wallet.Spend(currency);
                PlayerProfileUpdatedEvent.Send();
                if (info != null)
                {
                    UserSpentSomething.Dispatch(currency.Type.ToString(), currency.Amount, info);
                }
                return true; 
            }

            // FitBucks cannot be converted into themselves, which also ends the recursion below
            // after one level.
            if (currency.Type == CurrencyType.FitBucks || !spendBucksIfNecessary)
            {
                return false;
            }

            var currencyInPocket = Wallet.GetAmountOf(currency.Type);
            // Only the shortfall is converted. Example: a price of 500 coins with 300 in the
            // wallet converts 200 coins into FitBucks, and the code then spends all 300 coins,
            // leaving 0.
            var priceInBucks = (currency.Amount - currencyInPocket).Of(currency.Type).ToFitBucks();
            // A null info makes the recursive call skip its analytics event, so the conversion is
            // reported only when sendConversionEvent is true.
            var sendEvent = sendConversionEvent ? new SpendingInfo("Conversion", "Coins") : null;
            var success = SpendCurrency(priceInBucks, sendEvent,
                true, out convertedFitbucks, false); 

            if (!success)
            {
                return false;
            }
            
            convertedFitbucks = priceInBucks.Amount;
            // The wallet's remaining balance of this currency is spent only after the FitBucks
            // payment succeeded, so a failure leaves both balances untouched.
            Wallet.Spend(currencyInPocket.Of(currency.Type));
            return true;
        }
        
        private int SpendResources(List<Resource> resources, bool spendBucksIfNecessary, SpendingInfo info)
        {
            var bucksResources = new Dictionary<StorableType, int>();
            // Storage returns the FitBucks needed for resources it lacks and fills bucksResources
            // with those resource types.
            var cost = Storage.GetExtraBucksPrice(new ItemPrice {Resources = resources}, bucksResources, false);
            // Returns 0 without spending anything when conversion is needed but not allowed;
            // callers cannot tell this apart from a price that needed no conversion.
            if (cost.value > 0 && !spendBucksIfNecessary)
            {
                return 0;
            }

            int value;
            // The FitBucks are paid before any resource is taken, so a failed payment leaves
            // storage unchanged.
            if (cost.value > 0 && 
                !SpendCurrency(new FitBucks(cost.value), SpendingInfo.Empty, true, 
                    out value, true))
            {
                return 0;
            }

            foreach (var resource in resources)
            {
                // Resources that Storage listed as needing FitBucks are spent with force, since
                // their missing part was already paid for.
                Storage.SpendResource(resource.Type, SpendingInfo.Empty, resource.Amount,
                    buyWithConvertion: spendBucksIfNecessary, 
                    force: bucksResources.ContainsKey(resource.Type));
            }

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            PlayerProfileUpdatedEvent.Send();
            // The return value is the FitBucks spent on conversion, which SpendMoney adds to its
            // total.
            return cost.value;
        }
        
        private void OnLevelChanged(int lvl)
        {
            // Level-dependent quest content is refreshed before the rewards are prepared.
            LogicQuests.exerciseEquipSelector.UpdateAvailability(lvl);
            LogicQuests.DailyQuests.UpdateItemsCount();
            // The reward is read through levelUpReward, so it uses whatever level persistentData
            // holds at this point.
            var rewardsToGive = ConvertPriceToRewards(levelUpReward.ToItemPrice(), 
                new SpendingInfo("LevelUpReward", "Level " + lvl), true);
            // Rewards from an earlier level-up that were never claimed are given now, because the
            // map is replaced on the next line and they would be lost.
            if (_delayRewardIds != null)
            {
                GiveLevelUpReward();
            }
            _delayRewardIds = new Dictionary<string, Reward>();
            foreach (var reward in rewardsToGive)
            {
                // Each reward is stored by Rewarder as a delayed reward; Add throws if Rewarder
                // returns the same id twice.
                _delayRewardIds.Add(Rewarder.SaveDelayReward(reward), reward);
            }
            
            Analytics.ProgressionEvent(persistentData.data.level);
            Advertisements.instance.SetupCurLevel(persistentData.data.level);
        }

        public override void GiveLevelUpReward()
        {
            base.GiveLevelUpReward();
            // Nothing is given when no level-up is pending, so a second call after payout does
            // nothing.
            if (_delayRewardIds == null)
            {
                return;
            }
            
            // Each saved reward is paid out by its id, then the pending map is cleared.
            foreach (var key in _delayRewardIds.Keys)
            {
                Rewarder.TryGiveDelayReward(key);
            }

            _delayRewardIds = null;
        }

        public override void GiveMultiplierLevelUpReward()
        {
            base.GiveMultiplierLevelUpReward();
            if (_delayRewardIds == null)
            {
                return;
            }
            
            var rewardsToGive = new List<Reward>();
            // Null entries and rewards other than currency or resources are skipped, so only those
            // two kinds are multiplied.
            foreach (var reward in _delayRewardIds.Values)
            {
                if (reward == null)
                {
                    continue;
                }
                
                CurrencyReward currencyReward;
                ResourcesReward resourceReward;
                if ((currencyReward = reward as CurrencyReward) != null)
                {
                    // Example: 100 coins with a currency multiplier of 2 becomes a new 200-coin
                    // reward with the same spending info and in-app flag.
                    var currencyRewardValue = currencyReward.Currency.Amount*RewardConfig.MultiplierCurrency;
                    var newCurrency = currencyRewardValue.Of(currencyReward.Currency.Type);
                    rewardsToGive.Add(new CurrencyReward(newCurrency, currencyReward.SpendingInfo,
                        currencyReward.IsInApp));
                }
                else if ((resourceReward = reward as ResourcesReward) != null)
                {
                    var resourcesRewardValue = resourceReward.Amount*RewardConfig.MultiplierResource;
                    rewardsToGive.Add(new ResourcesReward(resourceReward.Resource, 
                                      resourcesRewardValue,
                                      resourceReward.Info,
                                      resourceReward.Force));
                }
            }
            
            // The multiplied copies are given directly, and the saved originals are removed below
            // so they are not also paid out.
            Rewarder.GiveRewards(rewardsToGive.ToArray());
            
            foreach (var key in _delayRewardIds.Keys)
            {
                Rewarder.RemoveDelayReward(key);
            }

            _delayRewardIds = null;
        }

        private void OnApplicationPausedSignal(bool paused)
        {
            // Only pausing triggers an immediate save; resuming does nothing here.
            if (paused)
            {
                SaveRequested.Dispatch(SaveType.Immediate);
            }
        }
    }
}

/*
 * Shop entries for real-money purchases. OfferShopItem sells a special offer whose coins, bucks
 * and resources come from a SpecialOfferContent, while OfferWallItem carries rewards passed to its
 * constructor. Both describe what the player receives through Currencies and Resources.
 * SaveRewards stores these as delayed rewards through the injected IRewarder and returns their
 * ids. When a store purchase completes, OfferShopItem marks the offer as purchased, reports the
 * gained currencies and sends an analytics business event; OfferWallItem only runs the base
 * handling.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.Utils;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using static GalraLio.MyGym.View.UI.Icons;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    public class OfferShopItem : InAppItem
    {
        /// <summary>
        /// Store product data whose metadata supplies the localized price shown for this item.
        /// </summary>
        private readonly ProductInfo product;
        private readonly SpecialOffer offer;
        private readonly string inAppId;

        [Inject]
        public IRewarder Rewarder { get; set; }

        public override ShopItemType Type => ShopItemType.Bank;
        public override string Category => "Offer";
        public override Lock GetLock() => new NoLock();

        public override string InAppId => inAppId;
        public string LocalizedPriceString => product.MetaData.localizedPriceString;
        public decimal LocalizedPrice => product.MetaData.localizedPrice;

        private SpecialOfferContent Content { get; }

        public override List<ICurrency> Currencies
        {
            // Lists only currencies with a positive amount, so content with 500 coins and 0 bucks
            // yields a single Coins entry.
            get
            {
                var currencies = new List<ICurrency>();
                var content = Content;

                if (content.Coins > 0)
                    currencies.Add(content.Coins.Of<Coins>());
                if (content.Bucks > 0)
                    currencies.Add(content.Bucks.Of<FitBucks>());

                return currencies;
            }
        }

        /// <summary>
        /// Null when there is no content; otherwise the content's resource map, cast to a
        /// dictionary.
        /// </summary>
        public override Dictionary<StorableType, int> Resources => (Dictionary<StorableType, int>)Content?.Resources;

        protected override string PurchaseSource => $"{offer.Type}";

        public override Sprite Icon { get; protected set; } = General.SpecialOffer;

        public OfferShopItem(SpecialOffer offer, ProductInfo product, string inAppId, SpecialOfferContent content)
        {
            this.product = product;
            this.offer = offer;
            this.inAppId = inAppId;
            Content = content;
        }

        /// <summary>
        /// Unlike Currencies, this saves both the coin and the buck reward whatever their amount.
        /// It then adds one resource reward per content entry, with its animation skipped. Each
        /// reward is stored as delayed, and the ids are collected in that order.
        /// </summary>
        public override List<string> SaveRewards()
        {
            var rewardIds = new List<string>();

            var rewards = new List<Reward>()
            {
                new CurrencyReward(Content.Coins.Of<Coins>()),
                new CurrencyReward(Content.Bucks.Of<FitBucks>()),
            };
            // The null-conditional leaves resources null when the content has no resource map, and
            // the check below then skips adding them.
            var resources = Content.Resources?
                .Select(resource => new ResourcesReward(resource.Key, resource.Value, skipAnimation: true));
            if (resources != null)
                rewards.AddRange(resources);

            foreach (var reward in rewards)
            {
                rewardIds.Add(Rewarder.SaveDelayReward(reward));
            }

            return rewardIds;
        }

        /// <summary>
        /// Takes the offer's coins and bucks back out of the wallet; resources granted by the offer
        /// are left untouched.
        /// </summary>
        public override void Rollback()
        {
            Wallet.Spend(new Coins(Content.Coins));
            Wallet.Spend(new FitBucks(Content.Bucks));
        }

        /// <summary>
        /// Runs the base handling first, then marks the offer purchased. After that it reports the
        /// coin and buck gains, and sends the business event with the store's currency code, price,
        /// receipt and transaction id.
        /// </summary>
        public override void OnItemBought(Product product)
        {
            base.OnItemBought(product);

            offer.Purchase();

            GiveReward<Coins>(Content.Coins, product);
            GiveReward<FitBucks>(Content.Bucks, product);

            Analytics.BusinessEvent(product.metadata.isoCurrencyCode,
                product.metadata.localizedPrice,
                new SpendingInfo("SpecialOffer", InAppId),
                "Shop",
                product.receipt, product.transactionID);
        }

        /// <summary>
        /// Reports a gain of the given amount under the currency type's name, tagged with the store
        /// product id; T is created only to read its Type.
        /// </summary>
        private void GiveReward<T>(int amount, Product product) where T : Currency<T>, new()
        {
            UserGainedSomething.Dispatch(new T().Type.ToString(), amount,
                new SpendingInfo("Promo Offer", product.definition.id), true);
        }
    }

    public class OfferWallItem : InAppItem
    {
        /// <summary>
        /// Fixed identifier returned as InAppId by every offer wall item.
        /// </summary>
        private readonly string inAppId = "OfferWall";
        private readonly List<ICurrency> _rewardCurrencies;
        private readonly Dictionary<StorableType, int> _rewardResources;

        [Inject]
        public IRewarder Rewarder { get; set; }
        public override ShopItemType Type => ShopItemType.Bank;
        public override string Category => "Offer";
        public override Lock GetLock() => new NoLock();

        public override string InAppId => inAppId;
        public string LocalizedPriceString => "1";
        public decimal LocalizedPrice => 3;

        public override List<ICurrency> Currencies => _rewardCurrencies;
        public override Dictionary<StorableType, int> Resources => _rewardResources;

        protected override string PurchaseSource => "OfferWall";

        public override Sprite Icon { get; protected set; } = General.OfferWall;

        /// <summary>
        /// Null arguments become empty collections, so Currencies, Resources and SaveRewards never
        /// get null from these fields.
        /// </summary>
        public OfferWallItem(List<ICurrency> rewards = null, Dictionary<StorableType, int> resources = null)
        {
            _rewardCurrencies = rewards ?? new List<ICurrency>();
            _rewardResources = resources ?? new Dictionary<StorableType, int>();
        }

        /// <summary>
        /// Saves one delayed reward per currency, then one per resource entry with its animation
        /// skipped, and returns the reward ids in that order.
        /// </summary>
        public override List<string> SaveRewards()
        {
            var rewardIds = new List<string>();
            var rewards = new List<Reward>();

            _rewardCurrencies.ForEach(reward => rewards.Add(new CurrencyReward(reward)));

            var resources = _rewardResources
                .Select(resource => new ResourcesReward(resource.Key, resource.Value, skipAnimation: true));

            rewards.AddRange(resources);

            foreach (var reward in rewards)
            {
                rewardIds.Add(Rewarder.SaveDelayReward(reward));
            }

            return rewardIds;
        }

        /// <summary>
        /// Rolling back this item takes nothing back.
        /// </summary>
        public override void Rollback() { }

        public override void OnItemBought(Product product)
        {
            base.OnItemBought(product);
        }

        private void GiveReward<T>(int amount, Product product) where T : Currency<T>, new()
        {
            UserGainedSomething.Dispatch(new T().Type.ToString(), amount,
                new SpendingInfo("OfferWall", product.definition.id), true);
        }
    }
}

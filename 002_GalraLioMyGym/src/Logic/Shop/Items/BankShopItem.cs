/*
 * Represents a real-money bank pack that grants a list of currencies. Parse builds one from a
 * config row, looks up its store product info, and asks the modifier provider for possibly boosted
 * amounts. The resulting Value list drives the delayed rewards, the rollback and the purchase
 * analytics. OldCurrencies keeps the config amounts as they were.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityEngine;
using UnityEngine.Purchasing;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Shop.Facade;
using Lock = GalraLio.MyGym.View.UI.Windows.Locks.Lock;
using Object = UnityEngine.Object;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Shop.Items {
	public class BankShopItem : InAppItem
	{
		/// <summary>
		/// Store product id exposed through InAppId. It is set only by Parse and CreateFreeItem.
		/// </summary>
		string inAppId;

		[Inject]
		public IRewarder Rewarder { get; set; }
		
		[Inject]
		public IInAppModifierProvider ModifierProvider { private get; set; }

		public override ShopItemType Type {
			get { return ShopItemType.Bank; }
		}

		public CurrencyType Currency {
			// Type of the first granted currency. First throws if Value is empty.
			get{ return this.Value.First().Type; }
		}

		public override Sprite Icon {
			get; protected set;
		}

		public BankBadgeType Badge {
			get; protected set;
		}

		public int Percent {
			get; protected set;
		}

		public bool IsCoinsPack { get; set; } = true;

		public ProductInfo ProductInfo { get; protected set; }

		public override string Category {
			get { return "Bank"; }
		}

		public override Lock GetLock ()
		{
			return new NoLock();
		}

		public override string InAppId
		{
			get { return inAppId; }
		}

		public override List<ICurrency> Currencies
		{
			get { return Value; }
		}

		public override Dictionary<StorableType, int> Resources
		{
			// Bank packs grant no resources, so this is null rather than an empty dictionary.
			get { return null; }
		}

		//Contains constant values (without IapModifier)
		public List<ICurrency> OldCurrencies { get; private set; } 
		protected override string PurchaseSource => Category;

		//Contains values with IapModifier if it required
		private List<ICurrency> Value { get; set; }

		/// <summary>
		/// Turns each granted currency into a delayed reward through the Rewarder and returns the
		/// strings it gives back, one per currency, in order.
		/// </summary>
		public override List<string> SaveRewards()
		{
			List<string> result = new List<string>();
			foreach (ICurrency currency in Currencies)
			{
				result.Add(Rewarder.SaveDelayReward(new CurrencyReward(currency)));
			}
			return result;
		}

		/// <summary>
		/// Takes each granted amount back from the wallet, boosted amounts included.
		/// </summary>
		public override void Rollback()
		{
			foreach (ICurrency currency in Value)
			{
				Wallet.Spend(currency);
			}
		}

		public override void OnItemBought(Product product)
		{
			// The base call logs the generic purchase event before the gain events below.
			base.OnItemBought(product);
			string currencyType = string.Empty;
			// Sends one gain event per currency. currencyType ends up holding the last currency's
			// type, which labels the business event.
			foreach (ICurrency purchaseElement in Value)
			{
				currencyType = purchaseElement.Type.ToString();
				UserGainedSomething.Dispatch(currencyType, purchaseElement.Amount, new SpendingInfo("InAppPurchase", product.definition.id), true);
			}
			
			// Skipped when Value is empty, so a pack without currencies sends no revenue event.
			if (currencyType != string.Empty)
			{
				Analytics.BusinessEvent(product.metadata.isoCurrencyCode, product.metadata.localizedPrice, new SpendingInfo(currencyType, InAppId), "Shop",
					product.receipt, product.transactionID);
			}
		}

		/// <summary>
		/// Price is set in the initializer before the modifier runs, because the provider checks
		/// HasSoftPrice on this item.
		/// </summary>
		public static BankShopItem Parse(BankItemConfig config, IIapStore store, IInAppModifierProvider modifierProvider = null)
		{
			BankShopItem item = new BankShopItem
			{
				Name = Loc.Get(config.Name),
				Id = config.Id,
				Price =  config.PriceConfig == null? null : new ItemPrice(config.PriceConfig),
				Icon = SingletonResource<GUICollections>.instance.shopBankTextures.array[config.Id],
				Badge = (BankBadgeType) Enum.Parse(typeof(BankBadgeType), config.Badge, true),
				Percent = config.Percent,
				inAppId = config.IapProductId,
				ProductInfo = GetProductInfo(store, config.IapProductId)
			};

			// Without a provider the config list is used as it is. A provider may also return null
			// here.
			item.Value = modifierProvider == null ? config.Values : modifierProvider.GetModifierCurrency(item, config.Values);
			item.OldCurrencies = config.Values;
			return item;
		}

		/// <summary>
		/// Builds a free pack of one currency with no price or product info. The icon index depends
		/// only on whether the type is Coins, and OldCurrencies is the same list as Value.
		/// </summary>
		public static BankShopItem CreateFreeItem(CurrencyType type, int amount)
		{
			BankShopItem item = new BankShopItem()
			{
				Name = Loc.Get("FreeBankItem"),
				Id = 0, 
				Value = new List<ICurrency>(){amount.Of(type)},
				Icon = SingletonResource<GUICollections>.instance.shopBankTextures.array[type == CurrencyType.Coins ? 3 : 9],
				Badge = BankBadgeType.None,
				Percent = 0,
				IsFree = true,
				inAppId = "freeitem"
			};
			
			item.OldCurrencies = item.Value;
			return item;
		}
		
		static ProductInfo GetProductInfo(IIapStore store, string iapId)
		{
			if (!store.GetProductInfo(iapId, out var info))
			{
				// A missing product only logs an error; whatever the store left in info is still
				// returned.
				Debug.LogError($"Can't get product info {iapId}");
			}
			return info;
		}
	}

}

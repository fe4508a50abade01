/*
 * Base for items paid with real money. Subclasses supply the product id, the granted currencies
 * and resources, reward saving and rollback. This class logs the purchase analytics event.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public abstract class InAppItem : ShopItem
	{
		[Inject]
		public IAnalytics Analytics
		{
			protected get;
			set;
		}
		[Inject]
		public global::GalraLio.MyGym.Core.Analytics.EventRouters.UserGainedSomething UserGainedSomething
		{
			protected get;
			set;
		}
		[Inject]
		public IWallet Wallet
		{
			protected get;
			set;
		}
		[Inject]
		public InAppPurchasesProcessor PurchasesProcessor { private get; set; }

		public bool IsFree { get; set; }

		/// <summary>
		/// A non-null Price means the item also has an in-game price; a null Price means real money
		/// only.
		/// </summary>
		public bool HasSoftPrice => Price != null;

		public abstract string InAppId { get; }
		public abstract Sprite Icon { get; protected set;}

		/// <summary>
		/// Balances and the purchase history count are read at call time. Calling this after the
		/// wallet is credited therefore reports the new balances.
		/// </summary>
		public virtual void OnItemBought(Product product)
		{
			Analytics.GameEvent("In-app Purchase",
				new GameEventParam("Purchase Id", InAppId),
				new GameEventParam("Level", PlayerProfile.level),
				new GameEventParam("Coins Balance", Wallet.GetAmountOf(CurrencyType.Coins)),
				new GameEventParam("FitBucks Balance", Wallet.GetAmountOf(CurrencyType.FitBucks)),
				new GameEventParam("Purchase source", PurchaseSource),
				new GameEventParam("Purchase number", PurchasesProcessor.persistentData.PurchaseHistory.Count));
		}

		public abstract List<string> SaveRewards();
		public abstract void Rollback();

		public abstract List<ICurrency> Currencies { get; }
		public abstract Dictionary<StorableType, int> Resources { get; }
		protected abstract string PurchaseSource { get; }
	}
}

using System;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.IAP;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Player;
using GalraLio.MyGym.Logic.Player.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
	/// <summary>
	/// Completes store purchases for bank items, keeps the purchase history in the save and holds
	/// at most one item awaiting confirmation at a time.
	/// </summary>
	public class InAppPurchasesProcessor :
		LogicComponent, 
		IPersistent<Core.Saves.Data.Components.PurchasesSaveModel>,
		IShopPurchaseProtocol<InAppItem>,
		IPurchaseProcessor
	{
		public FakeStoreUIMode FakeStoreUiMode = FakeStoreUIMode.DeveloperUser;

		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IIapStore IapStore { get; set; }
		[Inject] public IModalConfirmWindow ModalConfirmWindow { get; set; }
		[Inject] public ShoppingProvider ShoppingProvider { get; set; }
		
		/// <summary>
		/// Persistent data should be non-null all the time after game has been loaded. 
		/// Do not set it to null directly, use "ReinitPersistentData()" instead to reinit it to normal values.
		/// </summary>
		public Core.Saves.Data.Components.PurchasesSaveModel persistentData;
		private bool iapInitialized;
		public Priority LoadPriority { get { return Priority.Simple; } }

		InAppItem IShopPurchaseProtocol<InAppItem>.ItemToBuy
		{
			get 
			{
				return pendingBankItem;
			}
		}
		
		protected override void PreStart()
		{
			base.PreStart();
			ReinitPersistentData();
		}

		protected override void Start()
		{
			base.Start();
			// Registers this object as the store's purchase handler so completed transactions come
			// back through ProcessInAppPurchase; CleanUp clears it again. The fake store mode is pushed
			// at once, so a store whose start found no products yet has them before offers are read.
			IapStore.PurchaseProcessor = this;
			TryInit();
		}
		
		protected override void CleanUp()
		{
			base.CleanUp();
			IapStore.PurchaseProcessor = null;
		}

		public EstateShopItem FindShopItemForEstateType(EstateType estateType)
		{
			return ShoppingProvider.DefaultShop.GetItems<EquipShopItem>().FirstOrDefault(shopItem => shopItem.Estate == estateType);
		}

		private void TryInit()
		{
			// The fake store UI mode is pushed to the store once; if the store is not injected
			// yet, the next preview or confirm tries again.
			if (!iapInitialized)
			{
				if (IapStore != null)
				{
					IapStore.SetFakeStoreUiMode(FakeStoreUiMode);
					iapInitialized = true;
				}
			}
		}

		
		#region Persistent data

		/// <summary>
		/// Initializes persistent data to it's default values.
		/// </summary>
		private void ReinitPersistentData()
		{
			// Keeps persistentData and its history non-null; an existing history is emptied rather
			// than replaced.
			if (persistentData == null)
			{
				persistentData = new Core.Saves.Data.Components.PurchasesSaveModel();
			}

			if (persistentData.PurchaseHistory == null)
			{
				persistentData.PurchaseHistory = new System.Collections.Generic.List<PurchaseHistoryItem>(capacity: 32);
			}
			else
			{
				persistentData.PurchaseHistory.Clear();
			}
		}
		#endregion
		
		#region Shop processor part

		/// <summary>
		/// Item from Bank shop which is selected and waiting for purchase confirmation. 
		/// </summary>
		private InAppItem pendingBankItem = null;
		
		bool IShopPurchaseProtocol<InAppItem>.InitPreview(InAppItem item, Action<bool> OnFinishedPreview)
		{
			TryInit();
			// Only one preview at a time: a second item is refused until the pending one is
			// confirmed or cancelled.
			if (pendingBankItem == null)
			{
				// Refuses the preview while the store is not initialized, so ConfirmPurchase never
				// runs for an item the store cannot sell yet.
				if (IapStore != null && IapStore.IsInitialized)
				{
					pendingBankItem = item;
					return true;
				}
			}

			return false;
		}

		bool IShopPurchaseProtocol<InAppItem>.ConfirmPurchase()
		{
			TryInit();
			if (pendingBankItem != null && IapStore != null)
			{
				InAppItem itemToBuy = pendingBankItem;
				// The pending item is cleared before the request, so a failed or repeated confirm
				// cannot buy the same item twice.
				pendingBankItem = null;

				//Can't use async call here bacause RTL calls Confirm in async state already
				bool res = IapStore.InitiatePurchaseRequest(itemToBuy.InAppId);
				return res;
			}
			else
			{
				// Clears the pending item even on failure so the next InitPreview is not blocked.
				pendingBankItem = null;
				return false;
			}
		}

		void IShopPurchaseProtocol<InAppItem>.CancelPurchase()
		{
			pendingBankItem = null;
		}
		
		void IShopPurchaseProtocol<InAppItem>.RestoreOwnedItem(InAppItem item)
		{
			Debug.LogError("IMPOSIBRU : IShopPurchaseProtocol.RestoreOwnedItem you can't call this method.");
		}
		#endregion
		
		#region Serialization

		/// <summary>
		/// IPersistent interface implementation method.
		/// Sets persistent data to the default value.
		/// 
		/// This method is called when there is no save data available
		/// to set to some new or default values.
		/// </summary>
		public void InitDefaultData()
		{
			ReinitPersistentData();
		}

		/// <summary>
		/// IPersistent interface implementation method.
		/// Deserializes savegame data from the given object.
		/// 
		/// This method is called before the game fully loaded (from OnPreLoad() on).
		/// </summary>
		public bool Deserialize(Core.Saves.Data.Components.PurchasesSaveModel obj)
		{
			// Takes the save object as is; a null history is replaced in OnLoaded when loading
			// succeeds.
			persistentData = obj;
			return true;
		}

		/// <summary>
		/// IPersistent interface implementation method.
		/// Serializes persistent data into savegame object.
		/// 
		/// This method is called before the game is saved.
		/// </summary>
		public Core.Saves.Data.Components.PurchasesSaveModel Serialize()
		{
			return persistentData;
		}

		/// <summary>
		/// IPersistent interface implementation method.
		/// Called after restoring previous state (inspecting save data).
		/// However, there may be no save game data at all.
		/// 
		/// This method is called at the beginning of the load sequence.
		/// </summary>
		public void OnPreLoad()
		{
			// Starts every load from an empty history, so a load that never calls Deserialize
			// leaves no stale entries.
			ReinitPersistentData();
		}

		/// <summary>
		/// IPersistent interface implementation method.
		/// Called after restoring and checking persistent data completed.
		/// </summary>
		public void OnLoaded(bool success)
		{
			if (success)
			{
				if (persistentData.PurchaseHistory == null)
				{
					persistentData.PurchaseHistory = new System.Collections.Generic.List<PurchaseHistoryItem>(capacity: 32);
				}
			}
			else
			{
				// On a failed load the history is reset to empty rather than kept half-restored.
				ReinitPersistentData();
			}
		}

		/// <summary>
		/// IPersistent interface implementation method.
		/// "Finalizes" game data read from save - when all persistent data
		/// has been loaded (restored, checked), some persistent data can
		/// be "finalized", e.g. time based objects which should count
		/// time periods in game, like buildings or research.
		/// </summary>
		public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
		}

		/// <summary>
		/// IPersistent interface implementation method.
		/// </summary>
		public void OnLoadSkipped()
		{
		}

		public InAppItem FindBankShopItemByIapProductId(string iapProductId)
		{
			return ShoppingProvider.InAppShop.GetItems<InAppItem>().FirstOrDefault(shopItem => shopItem.InAppId == iapProductId);
		}
		#endregion
		
		#region Purchasing

		/// <summary>
		/// Returns true only when the profile transaction succeeded; an unknown product id or a
		/// refused transaction returns false.
		/// </summary>
		public async Task<bool> ProcessInAppPurchase(Product product, string storeId)
		{
			InAppItem shopItem = FindBankShopItemByIapProductId(product.definition.id);
			Debug.Log($"LogicShop: Purchase completed. IAP Product ID: {product.definition.id}, Item: {shopItem?.Id ?? -1} ({shopItem?.Name ?? "?"}).");
			if (shopItem != null)
			{
				// Goods are granted here first; everything after is bookkeeping, and its failures
				// are logged without undoing the grant.
				if (await PlayerProfile.PurchaseInAppTransactionAsync(shopItem))
				{
					try
					{
						IAPEntryData entryData;
						// A missing table entry leaves entryData null, and the recorded cost
						// becomes zero.
						DataTables.instance.iapEntries.TryGetValue(product.definition.id, out entryData);

						// add to purchase history
						var purchaseHistoryItem = new PurchaseHistoryItem(
							product.definition.id,
							DateTime.UtcNow,
							product.transactionID ?? string.Empty,
							Application.version,
							entryData != null ? entryData.defaultCost : decimal.Zero,
							Application.platform.ToString(),
							storeId);
						persistentData.PurchaseHistory.Add(purchaseHistoryItem);

						// any on item bought (on client)
						shopItem.OnItemBought(product);

						// Get number of purchases from persistent data and full it up with latest value
						if (Advertisements.instance != null)
						{
							// The history count is used as the number of in-app purchases made by
							// this player.
							Advertisements.instance.SetupInAppsCount(persistentData.PurchaseHistory.Count);
							Analytics.SetInAppsCount(persistentData.PurchaseHistory.Count);
						}

						// save all purchase history items
						ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
					}
					catch (Exception e)
					{
						Debug.LogWarning($"Got exception in post-processing purchase (non-critical part):\n {e}");
					}

					// Saves again outside the try so the granted goods are saved even when the
					// bookkeeping above threw.
					ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				Debug.LogError($"Shop item is null! {product.definition.id}");
			}

			return false;
		}

		#endregion
	}
}

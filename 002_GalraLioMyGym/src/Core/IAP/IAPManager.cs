using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Player.Estate.Facade;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.IAP
{
    /// <summary>
    /// The store wrapper. A paid purchase is given to the player only after its receipt passed the
    /// local check and the server's verification; a refused receipt or a store failure is dispatched
    /// as PurchaseFailed. A purchase that cannot be verified or given now stays unconfirmed in the
    /// store and is listed in PendingProducts; buying the same product again retries it.
    /// </summary>
    public abstract class IAPManager : IIapStore, IStoreListener
    {
        [Inject]
        public PurchaseFailed PurchaseFailed { get; set; }

        [Inject]
        public IapStoreInitComplete IapStoreInitComplete { get; set; }

        [Inject]
        public XNetworkCore NetworkCore { get; set; }

        private IStoreController controller;
        private bool initStarted;
        private FakeStoreUIMode fakeStoreUiMode = FakeStoreUIMode.Default;
        private readonly HashSet<Product> delayedPurchases = new HashSet<Product>();

        public event Action<bool> InitializeComplete;

        public bool IsInitialized => controller != null;
        public bool CompletedInit { get; private set; }
        public bool FetchCompleted { get; private set; }
        public List<Product> PendingProducts { get; } = new List<Product>();
        public IPurchaseProcessor PurchaseProcessor { get; set; }

        protected virtual string StoreName => "Editor";

        /// <summary>
        /// Asks the store for every active product of the IAP table; runs once.
        /// </summary>
        public void Init()
        {
            if (initStarted)
                return;
            initStarted = true;

            var module = StandardPurchasingModule.Instance();
            module.useFakeStoreUIMode = fakeStoreUiMode;
            var builder = ConfigurationBuilder.Instance(module);
            var entries = DataTables.instance.iapEntries;
            if (entries != null)
            {
                foreach (var entry in entries)
                {
                    if (entry.Value.active)
                        builder.AddProduct(entry.Key, entry.Value.productType);
                }
            }

            if (!TryConfigurePlatformSpecific(builder))
            {
                OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Takes effect at the next Init. The purchase processor calls this before its first purchase
        /// (its TryInit): a store whose start failed, as at startup when it starts before the tables with
        /// its products are filled, starts again here.
        /// </summary>
        public void SetFakeStoreUiMode(FakeStoreUIMode mode)
        {
            fakeStoreUiMode = mode;
            if (CompletedInit && !IsInitialized)
            {
                initStarted = false;
                Init();
            }
        }

        public bool GetProductInfo(string productId, out ProductInfo info)
        {
            var product = controller?.products.WithID(productId);
            if (product == null)
            {
                info = default;
                return false;
            }
            info = new ProductInfo(productId, product.metadata);
            return true;
        }

        public bool InitiatePurchaseRequest(string productId)
        {
            if (controller == null)
            {
                Debug.LogWarning($"IAP: store not initialized, cannot buy {productId}.");
                return false;
            }

            // A paid purchase still waiting for verification is retried instead of bought again.
            Product delayed = null;
            foreach (var product in delayedPurchases)
            {
                if (product.definition.id == productId)
                    delayed = product;
            }
            if (delayed != null)
            {
                Debug.Log($"IAP: retrying the unfinished purchase of {productId}.");
                _ = ValidatePurchaseOnline(delayed.receipt, productId, delayed);
                return true;
            }

            controller.InitiatePurchase(productId);
            return true;
        }

        #region IStoreListener

        public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
        {
            controller = storeController;
            Debug.Log($"IAP: {StoreName} store initialized with {controller.products.all.Length} products.");
            CompleteInit(true);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarning($"IAP: {StoreName} store failed to initialize: {error}.");
            CompleteInit(false);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var product = e.purchasedProduct;
            var id = product.definition.id;
            var receipt = product.receipt;

            if (!TryUseDebugReceipt(ref receipt))
                return PurchaseProcessingResult.Pending;

            if (CoreDebugHacks.iapDumpProductReceipt)
                DumpProductReceipt(product);

            if (!ValidatePurchaseLocal(receipt, id))
            {
                Debug.LogWarning($"IAP: receipt of {id} failed the local check, nothing is given.");
                OnPurchaseFailed(product, PurchaseFailureReason.SignatureInvalid);
                return PurchaseProcessingResult.Complete;
            }

            // The server answers later; until then the purchase stays unconfirmed in the store.
            _ = ValidatePurchaseOnline(receipt, id, product);
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.LogWarning($"IAP: purchase of {product?.definition.id} failed: {reason}.");
            PurchaseFailed?.Dispatch(product, reason);
        }

        #endregion

        protected virtual bool TryConfigurePlatformSpecific(ConfigurationBuilder builder)
        {
            return true;
        }

        /// <summary>
        /// May replace the receipt to check; false leaves the purchase unprocessed.
        /// </summary>
        protected virtual bool TryUseDebugReceipt(ref string receipt)
        {
            return true;
        }

        protected virtual void DumpProductReceipt(Product product)
        {
            Debug.Log($"IAP: receipt of {product.definition.id}: {product.receipt}");
        }

        protected abstract bool ValidatePurchaseLocal(string receipt, string id);

        protected virtual Task ValidatePurchaseOnline(string receipt, string id, Product product)
        {
            return SendVerificationRequest(receipt, product);
        }

        /// <summary>
        /// Sends the receipt to the server: a verified purchase is given to the player, a refused one
        /// fails, and one that could not be checked is put off.
        /// </summary>
        protected async Task SendVerificationRequest(string receipt, Product product)
        {
            ApiResponse<PurchaseVerificationStatus> response;
            try
            {
                response = await NetworkCore.SendAsync(new InAppVerifyRequest(receipt));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                AddDelayedPurchase(product);
                return;
            }

            if (response.IsOk)
            {
                await GiveVerifiedPurchase(product);
            }
            else if (response.GenericStatus == GenericNetworkStatus.OK && response.Status == PurchaseVerificationStatus.VerificationFailed)
            {
                Debug.LogWarning($"IAP: the server refused the receipt of {product.definition.id}.");
                delayedPurchases.Remove(product);
                PendingProducts.Remove(product);
                controller?.ConfirmPendingPurchase(product);
                OnPurchaseFailed(product, PurchaseFailureReason.SignatureInvalid);
            }
            else
            {
                Debug.LogWarning($"IAP: the receipt of {product.definition.id} could not be verified now ({response.GenericStatus}, {response.Status}).");
                AddDelayedPurchase(product);
            }
        }

        /// <summary>
        /// Leaves the purchase unconfirmed and lists it in PendingProducts for a later retry.
        /// </summary>
        protected void AddDelayedPurchase(Product product)
        {
            delayedPurchases.Add(product);
            if (!PendingProducts.Contains(product))
                PendingProducts.Add(product);
        }

        private async Task GiveVerifiedPurchase(Product product)
        {
            bool given = false;
            if (PurchaseProcessor != null)
            {
                try
                {
                    given = await PurchaseProcessor.ProcessInAppPurchase(product, StoreName);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            if (!given)
            {
                AddDelayedPurchase(product);
                return;
            }

            delayedPurchases.Remove(product);
            PendingProducts.Remove(product);
            controller?.ConfirmPendingPurchase(product);
        }

        private void CompleteInit(bool success)
        {
            // InitializeComplete is raised once, at the first start's end; a later start does not raise it.
            var first = !CompletedInit;
            CompletedInit = true;
            FetchCompleted = true;
            if (first)
                InitializeComplete?.Invoke(success);
            IapStoreInitComplete?.Dispatch(success);
        }
    }
}

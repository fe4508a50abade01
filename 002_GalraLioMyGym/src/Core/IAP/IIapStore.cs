using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Player.Estate.Facade;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.IAP
{
    /// <summary>
    /// The platform's in-app store: started once by Init, it sells products by id and hands each
    /// paid and verified purchase to the PurchaseProcessor; a failed one is dispatched as PurchaseFailed.
    /// </summary>
    public interface IIapStore
    {
        /// <summary>
        /// Raised once when initialisation ends, with whether the store is usable.
        /// </summary>
        event Action<bool> InitializeComplete;

        /// <summary>
        /// True once the store answered initialisation successfully.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// True once initialisation ended, successfully or not.
        /// </summary>
        bool CompletedInit { get; }

        /// <summary>
        /// True once the product list has been fetched and purchases left unfinished are in PendingProducts.
        /// </summary>
        bool FetchCompleted { get; }

        /// <summary>
        /// Paid purchases not yet given to the player (no processor then, or verification put off).
        /// </summary>
        List<Product> PendingProducts { get; }

        IPurchaseProcessor PurchaseProcessor { get; set; }

        void Init();

        void SetFakeStoreUiMode(FakeStoreUIMode mode);

        /// <summary>
        /// False when the info is unknown (store not initialised or no such product); info then has no metadata.
        /// </summary>
        bool GetProductInfo(string productId, out ProductInfo info);

        /// <summary>
        /// Starts buying the product; false when the request cannot be made. The outcome comes later.
        /// </summary>
        bool InitiatePurchaseRequest(string productId);
    }
}

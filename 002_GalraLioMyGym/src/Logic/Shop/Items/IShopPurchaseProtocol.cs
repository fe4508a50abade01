using System;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    /// <summary>
    /// Buys shop items of one kind in steps: InitPreview takes the item to buy (ItemToBuy until
    /// the purchase is confirmed or cancelled), ConfirmPurchase charges and delivers it.
    /// </summary>
    public interface IShopPurchaseProtocol<T>
    {
        T ItemToBuy { get; }

        bool InitPreview(T item, Action<bool> onFinishedPreview = null);
        bool ConfirmPurchase();
        void CancelPurchase();
        void RestoreOwnedItem(T item);
    }
}

using System.Collections.Generic;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    /// <summary>
    /// The Xmas event state the tree, windows, messages and tutorials read and change: gifts
    /// waiting to be placed, gifts placed under the tree, and opening them.
    /// </summary>
    public interface IXmasLogic
    {
        bool PlayerHasSomeGiftsToUnpack { get; }

        int GiftsToUnpackRemaining { get; }

        void GiveGiftReward();

        void OnGiftPlaced(GiftPlacingOptions options);

        void OnFriendsGiftArrived(Gift gift);

        List<GiftPlacingOptions> GetAllCollectedGifts();

        List<Gift> GetAvailableGifts();
    }
}

using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop
{
    /// <summary>
    /// Buys a shop item with the player's money; when coins fall short it may offer to cover the
    /// shortage with FitBucks.
    /// </summary>
    public interface ICashier
    {
        Task<bool> TryToBuy<T>(T item, bool allowBuyForFitbucks) where T : ShopItem;
    }
}

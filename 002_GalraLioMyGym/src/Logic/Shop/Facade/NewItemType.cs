using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    /// <summary>
    /// A shop item flagged as new (unlocked at the player's current level) until it is seen;
    /// kept in the shopping save.
    /// </summary>
    public struct NewItemType
    {
        public int id;
        public ShopItemType category;
    }
}

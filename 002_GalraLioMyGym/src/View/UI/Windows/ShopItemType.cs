namespace GalraLio.MyGym.View.UI.Windows
{
    /// <summary>
    /// Shop categories. Nothing (the default of the shop window options) opens the category list;
    /// Unknown is what a saved category that no longer exists reads back as.
    /// </summary>
    public enum ShopItemType
    {
        Nothing,
        Unknown,
        Equipment,
        Decor,
        SportEquipment,
        SportResources,
        Bank,
        Interior,
        Floor,
        Walls,
        BuyableDecor,
        BuyableStadium,
    }
}

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// Category of an old shop item row (see OldShopItemData.GetCategoryString).
    /// </summary>
    public enum ShopItemCategory
    {
        EQUIPMENTS,
        SPORT_EQUIPMENTS,
        DECORS,
        PAINTS,
    }
}

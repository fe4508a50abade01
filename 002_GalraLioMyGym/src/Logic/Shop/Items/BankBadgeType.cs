namespace GalraLio.MyGym.Logic.Shop.Items
{
    /// <summary>
    /// Badge on a bank pack, read by name from the bank config ("None" when unset).
    /// </summary>
    public enum BankBadgeType
    {
        None,
        Best,
        Popular,
    }
}

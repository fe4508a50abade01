namespace GalraLio.MyGym.Logic.Currencies
{
    /// <summary>
    /// Kinds of money an account can hold; the Xmas18 ones are added by the Xmas module.
    /// </summary>
    public enum CurrencyType
    {
        None,
        Coins,
        FitBucks,
        Platinum,
        Gold,
        Xmas18Candies,
        Xmas18Snowflakes,
        Xmas18Toys,
    }
}

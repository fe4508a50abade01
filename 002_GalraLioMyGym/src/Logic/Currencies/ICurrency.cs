using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.Logic.Currencies
{
    /// <summary>
    /// An amount of one currency; BucksExchangeRate is how many FitBucks one unit is worth.
    /// </summary>
    public interface ICurrency : IHasAmount
    {
        CurrencyType Type { get; }
        float BucksExchangeRate { get; }
    }
}

using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    /// <summary>
    /// The player's money, one account per currency. Spend throws when the balance is too low, so
    /// callers check CanSpend first.
    /// </summary>
    public interface IWallet
    {
        void Prepare();
        int GetAmountOf(CurrencyType type);
        void Add(ICurrency currency);
        bool CanSpend(ICurrency currency);
        void Spend(ICurrency currency);
    }
}

using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public interface IAccountFactory
    {
        Account Create(AccountSaveModel saveModel);
        Account Create(CurrencyType currency, int amount);
    }
}

/*
 * Builds Account instances from a currency and amount or from save data, then runs Strange
 * property injection on each so its change signal is set before it is used.
 */
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public class StrangeAccountFactory : IAccountFactory
    {
        [Inject] public global::strange.extensions.injector.api.IInjectionBinder Binder { get; set; }


        public Account Create(AccountSaveModel saveModel)
        {
            var account = new Account(saveModel);
            Binder.injector.Inject(account, false);
            return account;
        }

        public Account Create(CurrencyType currency, int amount)
        {
            var account = new Account(currency, amount);
            Binder.injector.Inject(account, false);
            return account;
        }
    }
}

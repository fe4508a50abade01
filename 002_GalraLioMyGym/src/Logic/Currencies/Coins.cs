/*
 * Coin currency; its rate to FitBucks is read from the balance data's coinsToBucksRate on each
 * access.
 */
namespace GalraLio.MyGym.Logic.Currencies
{
    using GalraLio.MyGym.Data;

    public class Coins : Currency<Coins>
    {
	    public Coins(int amount) : base(amount) { }
	    public Coins() { }

        public override CurrencyType Type { get { return CurrencyType.Coins; } }
        public override float BucksExchangeRate { get { return DataTables.instance.balanceData.Costs.coinsToBucksRate; } }
    }
}

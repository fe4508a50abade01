/*
 * Platinum currency; its rate to FitBucks is read from the balance data's platinumToBucksRate on
 * each access.
 */
namespace GalraLio.MyGym.Logic.Currencies
{
    using GalraLio.MyGym.Data;

    public class Platinum : Currency<Platinum>
    {
	    public Platinum(int amount) : base(amount) { }
	    public Platinum() {}

        public override CurrencyType Type { get { return CurrencyType.Platinum; } }
        public override float BucksExchangeRate { get { return DataTables.instance.balanceData.Costs.platinumToBucksRate; } }
    }
}

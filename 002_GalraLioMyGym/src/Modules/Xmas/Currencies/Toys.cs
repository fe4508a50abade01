/*
 * Christmas toy currency, tagged Xmas18Toys, with a bucks exchange rate of 4.
 */
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Modules.Xmas.Currencies
{
    public class Toys : Currency<Toys>
    {
        public override CurrencyType Type => CurrencyType.Xmas18Toys;
        public override float BucksExchangeRate => 4f;
    }
}

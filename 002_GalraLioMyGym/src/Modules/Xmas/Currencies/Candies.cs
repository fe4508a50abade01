/*
 * Christmas candy currency, tagged Xmas18Candies, with a bucks exchange rate of 8.
 */
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Modules.Xmas.Currencies
{
    public class Candies : Currency<Candies>
    {
        public override CurrencyType Type => CurrencyType.Xmas18Candies;
        public override float BucksExchangeRate => 8f;
    }
}

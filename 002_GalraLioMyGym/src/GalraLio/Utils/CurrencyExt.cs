using GalraLio.MyGym.Logic.Currencies;
using UnityEngine;

namespace GalraLio.Utils
{
    /// <summary>
    /// Shortcuts to make currencies, e.g. 100.Of&lt;Coins&gt;() or 5.Of(CurrencyType.FitBucks), and to
    /// convert them to FitBucks.
    /// </summary>
    public static class CurrencyExt
    {
        private static CurrencyFactory currencyFactory;

        /// <summary>
        /// Set by the app context to its bound factory, so types added by modules are known here too.
        /// </summary>
        public static CurrencyFactory CurrencyFactory
        {
            get { return currencyFactory ?? (currencyFactory = new CurrencyFactory()); }
            set { currencyFactory = value; }
        }

        public static T Of<T>(this int amount) where T : Currency<T>, new()
        {
            return Currency<T>.Create(amount);
        }

        /// <summary>
        /// Goes through the factory, so a negative amount or an unknown type throws.
        /// </summary>
        public static ICurrency Of(this int amount, CurrencyType type)
        {
            return CurrencyFactory.Create(type, amount);
        }

        /// <summary>
        /// Rounds up, so any part of a buck costs a whole one: 150 coins at 0.01 give 2 bucks.
        /// </summary>
        public static FitBucks ToFitBucks(this ICurrency currency)
        {
            if (currency.Type == CurrencyType.FitBucks)
            {
                return new FitBucks(currency.Amount);
            }
            return new FitBucks(Mathf.CeilToInt(currency.Amount * currency.BucksExchangeRate));
        }
    }
}

/*
 * Maps each CurrencyType to a function that builds that currency from an amount, with Coins,
 * Platinum and FitBucks registered up front. Create validates the amount and the type before
 * calling the registered function. Add registers a new function or replaces an existing one.
 */
using System;
using System.Collections.Generic;


namespace GalraLio.MyGym.Logic.Currencies
{
    public class CurrencyFactory
    {
        readonly Dictionary<CurrencyType, Func<int, ICurrency>> creators = new Dictionary<CurrencyType, Func<int, ICurrency>>();

        public CurrencyFactory()
        {
            creators.Add(CurrencyType.Coins, Currency<Coins>.Create);
            creators.Add(CurrencyType.Platinum, Currency<Platinum>.Create);
            creators.Add(CurrencyType.FitBucks, Currency<FitBucks>.Create);
        }

        public ICurrency Create(CurrencyType type, int amount)
        {
            // Zero is accepted and only negative amounts throw: -5 throws, while 0 yields an empty
            // currency.
            if (amount < 0)
            {
                throw new ArgumentException(string.Format("Currency amount should be less than 0. You asked for {0} {1}. Not cool.", amount, type), "amount");
            }

            // An unregistered type throws an ArgumentException here instead of a
            // KeyNotFoundException from the dictionary lookup.
            if (!creators.ContainsKey(type))
            {
                throw new ArgumentException(string.Format("Currency type ({0}) is not known to this factory. You should call Add method before trying to create currencies.", type));
            }

            return CreateImpl(type, amount);
        }

        private ICurrency CreateImpl(CurrencyType type, int amount)
        {
            return creators[type].Invoke(amount);
        }

        public void Add(CurrencyType currType, Func<int, ICurrency> subFactory)
        {
            // The indexer overwrites an existing entry, so re-adding a type such as Coins replaces
            // its creator instead of throwing.
            creators[currType] = subFactory;
        }

        public ICurrency CreateCoins(CurrencyType type, int amount)
        {
            return Create(CurrencyType.Coins, amount);
        }
    }
}

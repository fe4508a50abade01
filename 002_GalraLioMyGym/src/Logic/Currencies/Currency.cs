/*
 * Base for currencies that carry an integer Amount, which JSON sets through the private setter.
 * The self-referencing generic lets Create and + build the concrete subclass through its
 * parameterless constructor.
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.Logic.Currencies
{
    public abstract class Currency<TSelf> : ICurrency, IHasAmount where TSelf: Currency<TSelf>, new()
    {
        public abstract CurrencyType Type { get; }
        public abstract float BucksExchangeRate { get; }

        [JsonProperty] public int Amount { get; private set; }
        protected Currency() {}
        protected Currency(int amount) : this() { this.Amount = amount; }
        /// <summary>
        /// Sums into a fresh instance and leaves both operands unchanged: 30 coins plus 12 coins
        /// gives a new Coins holding 42.
        /// </summary>
        public static Currency<TSelf> operator+(Currency<TSelf> left, Currency<TSelf> right)
        {
            var result = new TSelf();
            result.Amount = left.Amount + right.Amount;
            return result;
        }
        public static TSelf Create(int amount)
        {
            var result = new TSelf();
            result.Amount = amount;
            return result;
        }
        public override string ToString()
        {
            return this.Amount.ToString();
        }
    }
}

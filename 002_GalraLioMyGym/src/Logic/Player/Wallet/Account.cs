/*
 * Keeps one currency balance together with a running total of how much of it has been spent, and
 * announces every change through an injected signal. Add and Spend reject currency of another
 * type, adjust the numbers, then dispatch an AccountChangedArgs with the new value and the signed
 * change. Refresh re-announces the current state flagged as initialization, and ToSave and the
 * save-model constructor move the three fields to and from the JSON-mapped AccountSaveModel.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using CurrencyType = GalraLio.MyGym.Logic.Currencies.CurrencyType;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public class Account
    {
        /// <summary>
        /// Filled by property injection after construction, so an account must be injected, as the
        /// factory does, before Add, Spend or Refresh dispatch through it.
        /// </summary>
        [Inject] public AccountValueChanged AccountValueChanged { get; set; }

        public CurrencyType Currency { get; private set; }

        public int Amount { get; private set; }
        /// <summary>
        /// Cumulative sum of every amount passed to Spend; Add never lowers it.
        /// </summary>
        public int Spent { get; private set; }


        public Account(CurrencyType currency, int amount)
        {
            Currency = currency;
            Amount = amount;
        }

        public Account(AccountSaveModel save)
        {
            Currency = save.Type;
            Amount = save.Amount;
            Spent = save.Spent;
        }


        public void Refresh()
        {
            // Delta is left at its default of 0 here, since nothing changed.
            AccountValueChanged.Dispatch(new AccountChangedArgs
            {
                IsInitialization = true,
                Value = Amount,
                Type = Currency,
                TotalSpent = Spent
            });
        }


        public AccountSaveModel ToSave()
        {
            return new AccountSaveModel
            {
                Type = Currency,
                Amount = Amount,
                Spent = Spent
            };
        }


        public void Add(ICurrency currency)
        {
            if (currency.Type != Currency)
            {
                throw new System.Exception($"Can not add currency of type {currency.Type} to {Currency} account");
            }

            Amount += currency.Amount;
            AccountValueChanged.Dispatch(new AccountChangedArgs
            {
                Value = Amount,
                Type = Currency,
                Delta = currency.Amount,
                TotalSpent = Spent
            });
        }


        public void Spend(ICurrency currency)
        {
            if (currency.Type != Currency)
            {
                throw new System.Exception($"Can not spend currency of type {currency.Type} from {Currency} account");
            }

            // No balance check here: the wallet's CanSpend guards it. Example: Amount 50, spending
            // 20 gives Amount 30, Spent grows by 20, Delta -20.
            Amount -= currency.Amount;
            Spent += currency.Amount;
            AccountValueChanged.Dispatch(new AccountChangedArgs
            {
                Value = Amount,
                Type = Currency,
                Delta = -currency.Amount,
                TotalSpent = Spent
            });
        }
    }


    public class AccountSaveModel
    {
        [JsonProperty("currency")]
        public CurrencyType Type  { get; set; }

        [JsonProperty("amount")]
        public int Amount { get; set; }

        [JsonProperty("spent")]
        public int Spent { get; set; }
    }


    public class AccountChangedArgs
    {
        public bool IsInitialization { get; set; }
        public CurrencyType Type { get; set; }
        public int Value { get; set; }
        public int Delta { get; set; }
        public int TotalSpent { get; set; }
    }
}

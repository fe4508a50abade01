/*
 * Holds at most one account per currency type and gives the rest of the game balances, deposits
 * and checked spends. Accounts come only from the injected factory, so their change signal is
 * injected, and each deposit or spend schedules a save for the current frame. Loading runs
 * Deserialize to rebuild accounts, then OnLoaded refreshes each one so listeners receive the
 * restored values; when loading is skipped a starting balance is deposited instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Serialization;
using CurrencyType = GalraLio.MyGym.Logic.Currencies.CurrencyType;

namespace GalraLio.MyGym.Logic.Player.Wallet
{
    public class Wallet : LogicComponent, IWallet, IPersistent<WalletSaveModel>
    {
        public Priority LoadPriority => Priority.Simple;

        [Inject] public IAccountFactory AccountFactory { get; set; }


        /// <summary>
        /// Keyed by currency type, so a type maps to exactly one account.
        /// </summary>
        private readonly IDictionary<CurrencyType, Account> accounts = new Dictionary<CurrencyType, Account>();


        public int GetAmountOf(CurrencyType type)
        {
            // A currency with no account reads as 0 rather than null.
            return GetAccount(type)?.Amount ?? 0;
        }


        public Account GetAccount(CurrencyType currency)
        {
            if (accounts.TryGetValue(currency, out var account))
            {
                return account;
            }

            return null;
        }


        public void Add(ICurrency currency)
        {
            // Creates a zero-balance account on first deposit of a type, then adds to it.
            CreateEmptyAccount(currency).Add(currency);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }


        private Account CreateEmptyAccount(ICurrency currency)
        {
            // Get-or-create: a new account starts at 0 and is stored before being returned.
            var result = GetAccount(currency.Type);

            if (result is null)
            {
                result = AccountFactory.Create(currency.Type, 0);
                accounts[currency.Type] = result;
            }

            return result;
        }


        public bool CanSpend(ICurrency currency)
        {
            // Example: holding 30 coins, a 30-coin cost passes and a 31-coin cost fails.
            return GetAmountOf(currency.Type) >= currency.Amount;
        }


        public void Spend(ICurrency currency)
        {
            var account = GetAccount(currency.Type);
            if (account is null)
            {
                // The account is created before the balance check, so it stays in the dictionary
                // even when the check then throws; a zero-amount spend passes because 0 >= 0.
                account = CreateEmptyAccount(currency);
            }
            if (!CanSpend(currency))
            {
                throw new Exception($"Can not spend {currency} of {currency.Type}!");
            }

            account.Spend(currency);

            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }


        public void OnPreLoad()
        {
        }


        public void OnLoaded(bool success)
        {
            // Dispatches each restored balance flagged as initialization.
            foreach (var account in accounts.Values)
            {
                account.Refresh();
            }
        }


        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
        }


        public void OnLoadSkipped()
        {
            // Goes through Add, so these accounts are created, announced and saved like any
            // deposit.
            Add(new Coins(200));
            Add(new FitBucks(10));
        }


        public void InitDefaultData()
        {
        }


        public WalletSaveModel Serialize()
        {
            return new WalletSaveModel
            {
                Accounts = accounts.Values.Select(account => account.ToSave()).ToList()
            };
        }


        public bool Deserialize(WalletSaveModel save)
        {
            // Entries typed None are skipped; a later entry of the same type replaces an earlier
            // one.
            foreach (var account in save.Accounts.Where(a => a.Type != CurrencyType.None))
            {
                var accountInstance = AccountFactory.Create(account);
                accounts[account.Type] = accountInstance;
            }
            return true;
        }
    }


    [SaveComponent("Wallet")]
    public class WalletSaveModel : IComponentSave
    {
        [JsonProperty("accounts")]
        public List<AccountSaveModel> Accounts { get; set; }
    }
}

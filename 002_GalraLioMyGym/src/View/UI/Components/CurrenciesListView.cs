/*
 * Exposes a bindable list of currency rows for UnityWeld data binding. Show rebuilds the list from
 * logic-side currencies: it clears the list, then wraps each currency in a CurrencyViewModel. Each
 * view model resolves its icon from the currency type and formats the amount as text once, when it
 * is built. Bound views see row changes through the ObservableList itself. PropertyChanged fires
 * only when Currencies is given a different list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Components
{
    [Binding]
    public class CurrenciesListView : MonoBehaviour, INotifyPropertyChanged
    {
        [Binding]
        public ObservableList<CurrencyViewModel> Currencies
        {
            get { return currencies; }
            set
            {
                // Assigning the list already held is a no-op, so no PropertyChanged is raised for
                // it.
                if (Equals(currencies, value))
                    return;
                currencies = value;
                OnPropertyChanged("Currencies");
            }
        }

        private ObservableList<CurrencyViewModel> currencies = new ObservableList<CurrencyViewModel>();

        public void Clear()
        {
            Currencies.Clear();
        }
        
        /// <summary>
        /// Clearing first means calling Show twice with the same input leaves one set of rows, not
        /// two. An empty input leaves the view empty.
        /// </summary>
        public void Show(List<ICurrency> currencies)
        {
            Clear();
            foreach (var currency in currencies)
            {
                Currencies.Add(new CurrencyViewModel(currency));
            }
        }

        /// <summary>
        /// Notifies the subscribers whenever a change happens.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
    }

    [Binding]
    public class CurrencyViewModel
    {
        /// <summary>
        /// Getter "Icon". 
        /// </summary>
        [Binding]
        public Sprite Icon { get; }

        /// <summary>
        /// Getter "Amount". 
        /// </summary>
        [Binding]
        public string Amount { get; }

        public CurrencyViewModel(ICurrency currency)
        {
            Icon = Icons.Currencies.IconByType(currency.Type);
            Amount = currency.Amount.ToString();
        }
    }
}

/*
 * Turns a price into a bindable list of icon-and-amount rows plus a headline amount. The ItemPrice
 * constructor first chains to the currency-list constructor, which fills the currency rows and the
 * first-currency headline. It then appends a row for each resource and recomputes IsSingleCurrency
 * over both kinds. Missing formatters fall back to AmountFormatterSimple.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;
using UnityWeld.Binding;
using Resource = GalraLio.MyGym.Data.PlayerProfile.Resource;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class ItemPriceViewModel : INotifyPropertyChanged
    {
        public ItemPriceViewModel(ItemPrice value,
            IAmountFormatter<IResource> resourceFormatter = null,
            IAmountFormatter<ICurrency> currencyFormatter = null) : this(value.Currencies, currencyFormatter)
        {
            // The chained constructor has already run, so resource rows follow the currency rows.
            ResourceFormatter = resourceFormatter ?? new AmountFormatterSimple();     

            foreach (Resource m_res in value.Resources)
            {
                Currencies.Add(new SingleResourceViewModel(m_res){Formatter = ResourceFormatter});
            }

            // Counts currencies and resources together, e.g. one coin price alone gives true, one
            // coin plus one resource gives false.
            IsSingleCurrency = value.Currencies.Count + value.Resources.Count == 1;
        }

        private List<ICurrency> currencies { get; }
        
        private IAmountFormatter<IResource> ResourceFormatter { get; }
        
        private IAmountFormatter<ICurrency> CurrencyFormatter { get; }

        /// <summary>
        /// A new instance is built on each access, so callers never share one.
        /// </summary>
        public static ItemPriceViewModel Default => new ItemPriceViewModel(ItemPrice.Default);
        
        [Binding]
        public ObservableList<IconWithAmountViewModel> Currencies { get; } = new ObservableList<IconWithAmountViewModel>();


        public ItemPriceViewModel(List<ICurrency> value, 
            IAmountFormatter<ICurrency> currencyFormatter = null)
        {
            CurrencyFormatter = currencyFormatter ?? new AmountFormatterSimple();
            
            currencies = value;
            foreach (ICurrency m_currency in currencies)
            {
                Currencies.Add(new SingleCurrencyViewModel(m_currency){ Formatter = CurrencyFormatter});
            }

            // Indexes the first entry, so the list needs at least one currency even when the price
            // also has resources; an empty list throws ArgumentOutOfRangeException.
            FirstCurrency = new SingleCurrencyViewModel(currencies[0]){Formatter = CurrencyFormatter};
            IsSingleCurrency = value.Count == 1;
        }

        /// <summary>
        /// A separate view model from the first Currencies row, sharing its currency and formatter,
        /// and backing MainCurrencyIcon and MainAmount.
        /// </summary>
        private SingleCurrencyViewModel FirstCurrency { get; }

        private bool m_isSingleCurrency;

        [Binding]
        public bool IsSingleCurrency
        {
            get { return m_isSingleCurrency; }
            private set
            {
                if (m_isSingleCurrency == value) return;
                m_isSingleCurrency = value;
                OnPropertyChanged("IsSingleCurrency");
            }
        }

        [Binding]
        public Sprite MainCurrencyIcon
        {
            get { return FirstCurrency.Icon; }
        }

        [Binding]
        public string MainAmount
        {
            get { return FirstCurrency.Amount; }
        }

                   
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// The handler is copied to a local before the null check, so it cannot turn null between
        /// the check and the call.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

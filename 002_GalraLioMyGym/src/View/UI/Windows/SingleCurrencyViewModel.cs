/*
 * Binds one currency as an icon-and-amount row. The icon is looked up from the currency type on
 * each read, and the amount is produced by the current formatter. Changing the currency or the
 * formatter raises change events for the derived bindings.
 */
using System.ComponentModel;
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine;
using UnityWeld.Binding;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class SingleCurrencyViewModel : IconWithAmountViewModel, INotifyPropertyChanged
    {
        private ICurrency m_currency;

        public IAmountFormatter<ICurrency> Formatter
        {
            get { return m_formatter; }
            set
            {
                if (Equals(m_formatter, value))
                    return;
                m_formatter = value;
                // Amount is formatted on each read, so swapping the formatter must notify Amount;
                // a null formatter makes Amount throw.
                OnPropertyChanged("Amount");
                OnPropertyChanged("Formatter");
            }
        }

        public SingleCurrencyViewModel(ICurrency currency)
        {
            // Assigned through the setter, so the derived change events fire, though nothing is
            // subscribed yet during construction.
            Currency = currency;
        }


        [Binding]
        public override Sprite Icon => Icons.Currencies.IconByType(Currency.Type);

        [Binding]
        public override string Amount => Formatter.Format(Currency);

        /// <summary>
        /// Field initializers run before the constructor body, so Amount works even if Formatter is
        /// never set.
        /// </summary>
        private IAmountFormatter<ICurrency> m_formatter = new AmountFormatterSimple();

        private ICurrency Currency
        {
            get { return m_currency; }
            set
            {
                if (Equals(m_currency, value))
                    return;
                m_currency = value;
                OnPropertyChanged("Icon");
                OnPropertyChanged("Amount");
                OnPropertyChanged("Currency");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

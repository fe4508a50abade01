/*
 * A bindable reward line of the Christmas offer: one currency icon and one amount, fixed at
 * construction because both setters are private. It implements change notification itself and
 * raises a change only when a value differs.
 */
using System.ComponentModel;
using GalraLio.MyGym.Logic.Currencies;
using static GalraLio.MyGym.View.UI.Icons;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    [Binding]
    public sealed class ChristmasOfferItemViewModel : INotifyPropertyChanged
    {
        private Sprite _icon;
        private int _count;

        public ChristmasOfferItemViewModel(CurrencyType currencyType, int count)
        {
            // The sprite comes from the shared currency icon lookup for the given type.
            Icon = View.UI.Icons.Currencies.IconByType(currencyType);
            Count = count;
        }

        [Binding]
        public Sprite Icon
        {
            get { return _icon; }
            private set
            {
                if (Equals(_icon, value)) return;
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        [Binding]
        public int Count
        {
            get { return _count; }
            private set
            {
                if (_count == value) return;
                _count = value;
                OnPropertyChanged("Count");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local before the null check, so a subscriber that leaves
            // between the check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * One bindable row of an icon and a count, built once from a storable type and an amount. Both
 * setters are private, so the values never change after construction.
 */
using System.ComponentModel;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public sealed class ResourceItemViewModel : INotifyPropertyChanged
    {
        private Sprite m_icon;

        [Binding]
        public Sprite Icon
        {
            get { return m_icon; }
            private set
            {
                if (Equals(m_icon, value))
                    return;
                m_icon = value;
                OnPropertyChanged("Icon");
            }
        }

        private int m_count;

        [Binding]
        public int Count
        {
            get { return m_count; }
            private set
            {
                if (m_count == value)
                {
                    return;
                }
                else
                {
                    m_count = value;
                    OnPropertyChanged("Count");
                }
            }
        }

        public ResourceItemViewModel(StorableType storableType, int count)
        {
            // A null storable type gives a null icon rather than a lookup.
            Icon = storableType != null ? Storable.GetIcon(storableType) : null;
            // The count is taken as given, with no range check.
            Count = count;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

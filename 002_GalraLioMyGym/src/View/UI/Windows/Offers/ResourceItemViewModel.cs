/*
 * Bindable item holding the icon and count for one resource in an offer. Values are set once in
 * the constructor, and each setter notifies only on an actual change.
 */
using System.ComponentModel;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    [Binding]
    public sealed class ResourceItemViewModel : INotifyPropertyChanged
    {
        [Binding]
        public Sprite Icon
        {
            get { return icon; }
            private set
            {
                if (Equals(icon, value))
                {
                    return;
                }

                icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        [Binding]
        public int Count
        {
            get { return count; }
            private set
            {
                if (count == value)
                {
                    return;
                }

                count = value;
                OnPropertyChanged(nameof(Count));
            }
        }

        public ResourceItemViewModel(StorableType storableType, int count)
        {
            // A null resource type gives a null icon instead of calling Storable.GetIcon.
            Icon = storableType != null ? Storable.GetIcon(storableType) : null;
            Count = count;
        }

        private Sprite icon;

        private int count;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

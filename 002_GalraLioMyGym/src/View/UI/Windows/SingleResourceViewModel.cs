/*
 * Bindable view of one resource as an icon plus formatted amount text. The constructor sets the
 * Resource, and each UpdateAmount replaces it. Every replacement also announces Icon and Amount,
 * because both are computed from it. The amount text comes from the formatter, which prints the
 * plain number by default and can be swapped out. Callback hands the current resource to whatever
 * action the owner assigned.
 */
using UnityEngine;
using System;
using System.ComponentModel;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class SingleResourceViewModel : IconWithAmountViewModel, INotifyPropertyChanged
    {
        public IAmountFormatter<IResource> Formatter
        {
            get { return formatter; }
            set
            {
                if (Equals(formatter, value)) return;
                formatter = value;
                // Amount is produced by the formatter, so swapping the formatter re-announces
                // Amount as well.
                OnPropertyChanged(nameof(Amount));
                OnPropertyChanged(nameof(Formatter));
            }
        }

        [Binding]
        public override Sprite Icon
        {
            get { return Storable.GetIcon(Resource.Type); }
        }

        [Binding]
        public override string Amount
        {
            // Formatter must not be null, since Amount calls it directly.
            get { return Formatter.Format(Resource); }
        }

        private Action<Resource> callbackAction;
        public Action<Resource> CallbackAction
        {
            get { return callbackAction; }
            set
            {
                if (Equals(callbackAction, value)) return;
                callbackAction = value;
                OnPropertyChanged(nameof(CallbackAction));
            }
        }

        private Resource resource;
        public Resource Resource
        {
            get { return resource; }
            private set
            {
                if (Equals(resource, value)) return;
                resource = value;
                OnPropertyChanged(nameof(Icon));
                OnPropertyChanged(nameof(Amount));
                OnPropertyChanged(nameof(Resource));
            }
        }

        public void UpdateAmount(int amount)
        {
            // Keeps the resource type and builds a new Resource with the new count, so
            // UpdateAmount(7) yields Resource(Type, 7) and triggers the setter's notifications.
            Resource = new Resource(Resource.Type, amount);
        }

        [Binding]
        public void Callback()
        {
            // Does nothing when no action has been assigned.
            CallbackAction?.Invoke(Resource);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the formatter already exists when
        /// the constructor's Resource assignment raises notifications.
        /// </summary>
        private IAmountFormatter<IResource> formatter = new AmountFormatterSimple();

        public SingleResourceViewModel(Resource resource)
        {
            // The setter is private, so only the constructor and UpdateAmount replace the
            // resource.
            Resource = resource;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

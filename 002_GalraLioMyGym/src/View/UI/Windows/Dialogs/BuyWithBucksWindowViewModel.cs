/*
 * Bindable view model for the dialog that offers to pay with bucks. Every setter returns early
 * when the value is equal, so change notifications fire only on real changes. Confirm and Cancel
 * each run their stored callback, if any, and then request the window to close. The two callbacks
 * have no Binding attribute, so they are set from code and not from the view.
 */
using System;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Dialogs
{
    [Binding]
    public class BuyWithBucksWindowViewModel: WindowViewModel
    {
        /// <summary>
        /// Starts from ItemPrice.Default, so the price binding has a value before any options are
        /// applied.
        /// </summary>
        private ItemPriceViewModel _price = new ItemPriceViewModel(Logic.Shop.Items.ItemPrice.Default);
        private bool _showCancel;
        private string _header = "";
        private string _message = "";
        private int _fitBucksAmount;
        private Action _onConfirm;
        private Action _onCancel;

        [Binding]
        public ItemPriceViewModel Price
        {
            get { return _price; }
            set
            {
                // Equals here compares the view-model objects, so assigning a new wrapper raises a
                // notification even when it holds the same price.
                if(Equals(_price, value)) return;
                _price = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public string Header
        {
            get { return _header; }
            set
            {
                if(string.Equals(_header, value)) return;
                _header = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public string Message
        {
            get { return _message; }
            set
            {
                if (string.Equals(_message, value)) return;
                _message = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public bool ShowCancel
        {
            get { return _showCancel; }
            set
            {
                if (_showCancel == value) return;
                _showCancel = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public int FitBucksAmount
        {
            get { return _fitBucksAmount; }
            set
            {
                if (_fitBucksAmount == value) return;
                _fitBucksAmount = value;
                OnPropertyChanged();
            }
        }

        public Action OnConfirm
        {
            get { return _onConfirm; }
            set
            {
                if (Equals(_onConfirm, value)) return;
                _onConfirm = value;
                OnPropertyChanged();
            }
        }

        public Action OnCancel
        {
            get { return _onCancel; }
            set
            {
                if (Equals(_onCancel, value)) return;
                _onCancel = value;
                OnPropertyChanged();
            }
        }

        [Binding]
        public void Confirm()
        {
            // A null callback is skipped, but ReadyToClose still runs, so the dialog closes either
            // way.
            OnConfirm?.Invoke();
            ReadyToClose();
        }

        [Binding]
        public void Cancel()
        {
            OnCancel?.Invoke();
            ReadyToClose();
        }
    }
}

/*
 * Bindable view model for the modal dialog. Each Request field is exposed as a read-only derived
 * property. Setting Request raises a change notification for every one of those properties, so the
 * view refreshes them all together. Confirm and Cancel set ActionChosen, run their callback and
 * close on the next frame. ActionChosen lets the window tell a deliberate choice apart from any
 * other way of closing.
 */
using System;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Utils;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Dialogs
{
    [Binding]
    public class ModalDialogViewModel : WindowViewModel
    {
        private Action _onConfirm;
        private Action _onCancel;
        private bool _actionChosen;
        /// <summary>
        /// Starts from the shared default, so the derived getters never read a null request before
        /// options arrive.
        /// </summary>
        private DialogRequest _request = DialogRequest.Default;

        [Binding]
        public string Header => Request.Header;
        [Binding]
        public string Message => Request.Message;
        /// <summary>
        /// Any action other than None blocks the background.
        /// </summary>
        [Binding]
        public bool BlockBackground => Request.BackgroundClickAction != BackgroundClickAction.None;
        [Binding]
        public bool ShowCancel => Request.ShowCancel;
        [Binding]
        public bool ShowIcon => Request.ShowIcon;
        /// <summary>
        /// EnergyValue 25 shows the row with "+25"; zero or a negative value hides it.
        /// </summary>
        [Binding]
        public bool ShowEnergy => Request.EnergyValue > 0;
        [Binding]
        public string EnergyAmount => $"+{Request.EnergyValue}";
        [Binding]
        public Sprite Icon => Request.Icon;
        /// <summary>
        /// The outline follows the floor brush flag.
        /// </summary>
        [Binding]
        public bool ShowOutline => Request.ShowFloorBrush;
        [Binding]
        public bool ShowFloorBrush => Request.ShowFloorBrush;
        [Binding]
        public IPersonView Portrait => Request.Portrait;
        /// <summary>
        /// A new wrapper is built on each read. A null price falls back to the default for display,
        /// and HasPrice still reports that no price was given.
        /// </summary>
        [Binding]
        public ItemPriceViewModel Price => new ItemPriceViewModel(Request.Price ?? Logic.Shop.Items.ItemPrice.Default);
        [Binding]
        public bool HasPrice => Request.Price != null;
        [Binding]
        public string ConfirmText => Request.ConfirmText;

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

        public bool ActionChosen
        {
            get { return _actionChosen; }
            private set
            {
                if (_actionChosen == value) return;
                _actionChosen = value;
                OnPropertyChanged();
            }
        }

        public DialogRequest Request
        {
            get { return _request; }
            set
            {
                // Equals compares references, so reassigning the same request object raises
                // nothing.
                if (Equals(_request, value)) return;
                _request = value;
                OnPropertyChanged(nameof(Header));
                OnPropertyChanged(nameof(Message));
                OnPropertyChanged(nameof(BlockBackground));
                OnPropertyChanged(nameof(ShowCancel));
                OnPropertyChanged(nameof(ShowIcon));
                OnPropertyChanged(nameof(ShowEnergy));
                OnPropertyChanged(nameof(EnergyAmount));
                OnPropertyChanged(nameof(Icon));
                OnPropertyChanged(nameof(ShowOutline));
                OnPropertyChanged(nameof(ShowFloorBrush));
                OnPropertyChanged(nameof(Portrait));
                OnPropertyChanged(nameof(Price));
                OnPropertyChanged(nameof(HasPrice));
                OnPropertyChanged(nameof(ConfirmText));
                // Also notifies listeners of Request itself.
                OnPropertyChanged();
            }
        }

        [Binding]
        public void Confirm()
        {
            // Set before the callback, so BeforeClose will not fire a second cancel for this
            // dialog.
            ActionChosen = true;
            OnConfirm?.Invoke();
            // Closing waits a frame after the callback has run.
            this.ExecuteInNextFrame(ReadyToClose);
        }

        [Binding]
        public void Cancel()
        {
            ActionChosen = true;
            OnCancel?.Invoke();
            this.ExecuteInNextFrame(ReadyToClose);
        }

        [Binding]
        public void BackgroundClicked()
        {
            // With BackgroundClickAction.None, a background click does nothing.
            if (Request.BackgroundClickAction == BackgroundClickAction.Ok)
            {
                Confirm();
            }
            else if (Request.BackgroundClickAction == BackgroundClickAction.Cancel)
            {
                Cancel();
            }
        }
    }
}

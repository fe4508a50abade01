/*
 * View model for the modal Lina hint, holding the header, the message and OK button visibility.
 * Setters skip unchanged values, comparing strings ordinally, so each change notifies bindings
 * once. Both texts show a placeholder until the window fills them.
 */
using System;


using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Data;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
    [Binding]
    public class LinaModalHintViewModel : WindowViewModel
    {
        /// <summary>
        /// Placeholders used until LinaModalHintWindow assigns localized text.
        /// </summary>
        private string _header = "...";
        private string _message = "...";
        private bool _showOkButton;

        [Binding]
        public string Header
        {
            get { return _header; }
            set
            {
                if (String.Equals(_header, value, StringComparison.Ordinal)) return;
                _header = value;
                OnPropertyChanged("Header");
            }
        }

        [Binding]
        public string Message
        {
            get { return _message; }
            set
            {
                if (String.Equals(_message, value, StringComparison.Ordinal)) return;
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        [Binding]
        public bool ShowOkButton
        {
            get { return _showOkButton; }
            set
            {
                if (_showOkButton == value) return;
                _showOkButton = value;
                OnPropertyChanged("ShowOkButton");
            }
        }
    }
}

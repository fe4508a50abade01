/*
 * View model for the Lina tutorial window, holding the message text, a welcome-window flag and
 * close button visibility. Each setter returns early when the value is unchanged, so bindings are
 * notified only on real changes. The message is compared ordinally and shows a placeholder until
 * it is first set.
 */
using System;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Data;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
    [Binding]
    public class FullLinaViewModel : WindowViewModel
    {
        /// <summary>
        /// Placeholder shown until FullLinaWindow sets a localized message.
        /// </summary>
        private string _message = "...";
        private bool _isWelcomeWindow;
        private bool _closeButtonVisible;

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
        public bool IsWelcomeWindow
        {
            get { return _isWelcomeWindow; }
            set
            {
                if (_isWelcomeWindow == value) return;
                _isWelcomeWindow = value;
                OnPropertyChanged("IsWelcomeWindow");
            }
        }

        [Binding]
        public bool CloseButtonVisible
        {
            get { return _closeButtonVisible; }
            set
            {
                if (_closeButtonVisible == value) return;
                _closeButtonVisible = value;
                OnPropertyChanged("CloseButtonVisible");
            }
        }
    }
}

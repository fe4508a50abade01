/*
 * View model for the Lina hint, turning a stored localization id into its message on each read and
 * holding the alignment flag.
 */
using System;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Data;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
    [Binding]
    public class LinaHintViewModel : WindowViewModel
    {
        private bool _rightAlignment;
        private string _messageLocId;

        [Binding]
        public string Message
        {
            // Falls back to a placeholder only while no id is set.
            get { return MessageLocId != null ? Loc.Get(MessageLocId) : "..."; }
        }

        [Binding]
        public bool RightAlignment
        {
            get { return _rightAlignment; }
            set
            {
                if (_rightAlignment == value) return;
                _rightAlignment = value;
                OnPropertyChanged("RightAlignment");
            }
        }

        public string MessageLocId
        {
            get { return _messageLocId; }
            set
            {
                // Message is derived from the id, so both change notifications are raised
                // together.
                if (String.Equals(_messageLocId, value, StringComparison.Ordinal)) return;
                _messageLocId = value;
                OnPropertyChanged("Message");
                OnPropertyChanged("MessageLocId");
            }
        }
    }
}

/*
 * Holds the bound tutorial message and button label, raising a change only when the text differs.
 * CloseWindow is exposed as a bindable action that calls ReadyToClose on the base view model.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    [Binding]
    public sealed class ChristmasTutorialWindowViewModel : WindowViewModel
    {
        private string _message;
        private string _buttonText;

        [Binding]
        public string Message
        {
            get { return _message; }
            set
            {
                if (string.Equals(_message, value)) return;
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        [Binding]
        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                if (string.Equals(_buttonText, value)) return;
                _buttonText = value;
                OnPropertyChanged("ButtonText");
            }
        }

        [Binding]
        public void CloseWindow()
        {
            ReadyToClose();
        }
    }
}

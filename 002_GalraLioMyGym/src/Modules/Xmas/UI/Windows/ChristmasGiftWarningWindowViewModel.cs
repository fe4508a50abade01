/*
 * Turns a WarningReason into localized message text for binding. Only Text is marked for binding.
 * Setting Reason always recomputes the text, even for the same reason, but Text raises a change
 * only when the string differs.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    [Binding]
    public class ChristmasGiftWarningWindowViewModel : WindowViewModel
    {
        private string _text;
        private WarningReason _reason;

        [Binding]
        public string Text
        {
            get { return _text; }
            set
            {
                if (string.Equals(_text, value)) return;
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public WarningReason Reason
        {
            get { return _reason; }
            set
            {
                _reason = value;
                // A reason with no case below gets empty text rather than keeping the previous
                // message.
                string txt = "";
                switch (value)
                {
                    case WarningReason.AlreadyGivenToThisFriend:
                        txt = Loc.Get("XmasAlreadyGivenGiftToThisFriendToday");
                        break;
                    case WarningReason.EverythingIsUnpacked:
                        txt = Loc.Get("XmasAlreadyUnpackedEveryGift");
                        break;
                    case WarningReason.NotYetTimeToUnpack:
                        txt = Loc.Get("XmasNotYetTimeToUnpack");
                        break;
                }
                Text = txt;
            }
        }
    }
}

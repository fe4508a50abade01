/*
 * Bindable state for the locked Christmas gift window, which shows either a countdown to a start
 * time or a required level. Each setter raises a change only when the value differs. Derived
 * strings are notified together with their source: setting UnlockLevel also refreshes LockText,
 * and setting StartTime also refreshes TimeLeft.
 */
using System;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    [Binding]
    public class ChristmasGiftLockedViewModel : WindowViewModel
    {
        [Inject]
        public IDateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                if (Equals(_dateTime, value)) return;
                _dateTime = value;
                OnPropertyChanged("DateTime");
            }
        }

        private IDateTime _dateTime;
        private bool _showTimer;
        private bool _showLockedByLevel;
        private int _unlockLevel;
        private DateTime _startTime;

        [Binding]
        public bool ShowTimer
        {
            get { return _showTimer; }
            set
            {
                if (_showTimer == value) return;
                _showTimer = value;
                OnPropertyChanged("ShowTimer");
            }
        }

        [Binding]
        public bool ShowLockedByLevel
        {
            get { return _showLockedByLevel; }
            set
            {
                if (_showLockedByLevel == value) return;
                _showLockedByLevel = value;
                OnPropertyChanged("ShowLockedByLevel");
            }
        }

        /// <summary>
        /// Formatted from UnlockLevel on every read and has no field of its own. That is why the
        /// UnlockLevel setter notifies it.
        /// </summary>
        [Binding]
        public string LockText => Data.Loc.Get("XmasUnlockLvl", UnlockLevel);

        public int UnlockLevel
        {
            get { return _unlockLevel; }
            set
            {
                if (_unlockLevel == value) return;
                _unlockLevel = value;
                OnPropertyChanged("LockText");
                OnPropertyChanged("UnlockLevel");
            }
        }

        [Binding]
        public string TimeLeft
        {
            // The System prefix is needed because the DateTime property would otherwise hide the
            // type. The string uses local Now, not the injected clock. It is recomputed only when
            // a binding reads it, which follows a TimeLeft notification from the StartTime setter.
            get { return PrintHelper.GetTimeString(StartTime - System.DateTime.Now); }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                if (Equals(_startTime, value)) return;
                _startTime = value;
                OnPropertyChanged("TimeLeft");
                OnPropertyChanged("StartTime");
            }
        }
    }
}

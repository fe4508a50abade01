/*
 * A bindable view model for one leaderboard row. It copies name, place and score from a
 * LeaderboardRecord into properties that raise change notifications, and keeps the record for its
 * identifiers. The bound view can ask to visit that player's gym through SwitchRequested.
 */
using System;
using System.ComponentModel;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Social;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    [Binding]
    public class LeaderboardRecordViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with an empty handler, so SwitchToOwnersGym can invoke it without a null check
        /// even when nobody has subscribed.
        /// </summary>
        public event Action<LeaderboardRecord> SwitchRequested = (a) => { };

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
            
        private string _playerName;
        private int _playerPlace;
        private int _playerScore;
        private bool _isMe;
        private Sprite _avatar;
        private LeaderboardRecord record;
        
        [Binding]
        public string PlayerName
        {
            get { return _playerName; }
            set
            {
                // Each setter returns early when the value is equal, so PropertyChanged fires only
                // on a real change; the setters below follow the same pattern.
                if (string.Equals(_playerName, value)) return;
                _playerName = value;
                OnPropertyChanged(nameof(PlayerName));
            }
        }

        [Binding]
        public int PlayerPlace
        {
            get { return _playerPlace; }
            set
            {
                if (_playerPlace == value) return;
                _playerPlace = value;
                OnPropertyChanged(nameof(PlayerPlace));
            }
        }

        [Binding]
        public int PlayerScore
        {
            get { return _playerScore; }
            set
            {
                if (_playerScore == value) return;
                _playerScore = value;
                OnPropertyChanged(nameof(PlayerScore));
            }
        }

        [Binding]
        public bool IsMe
        {
            get { return _isMe; }
            set
            {
                if (_isMe == value) return;
                _isMe = value;
                OnPropertyChanged(nameof(IsMe));
            }
        }

        [Binding]
        public Sprite Avatar
        {
            get { return _avatar; }
            set
            {
                if (Equals(_avatar, value)) return;
                _avatar = value;
                OnPropertyChanged(nameof(Avatar));
            }
        }

        /// <summary>
        /// These read from the stored record, which only FromRecord sets; an instance made with the
        /// plain constructor has no record.
        /// </summary>
        public string NetworkId => record.networkId;
        public string ProfileId => record.profileId;
        public SocialNetworkType SocialNetwork => record.SocialNetwork;
        
        /// <summary>
        /// The initializer goes through the setters, but nothing can be subscribed yet, so these
        /// assignments raise no visible notifications. The avatar starts as the default and is
        /// replaced later.
        /// </summary>
        public static LeaderboardRecordViewModel FromRecord(LeaderboardRecord record, Sprite defaultAvatar, bool isMe) =>
            new LeaderboardRecordViewModel()
                   {
                       PlayerName = record.name,
                       PlayerPlace = record.index,
                       PlayerScore = record.score,
                       IsMe = isMe,
                       record = record,
                       Avatar = defaultAvatar
                   };

        /// <summary>
        /// Passes the stored record to subscribers, not the view model.
        /// </summary>
        [Binding]
        public void SwitchToOwnersGym() => SwitchRequested(record);

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

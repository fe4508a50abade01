/*
 * Drives the paged leaderboard window. Every navigation method bound to a button goes through
 * Load, which marks loading and sends a request to Leaderboards. The answer arrives through
 * LeaderboardUpdatedSignal in UpdateLeaderboard, which rebuilds the row view models, the player's
 * own row and the paging state, then starts avatar loading. Avatars are fetched asynchronously and
 * applied to every row with the same profile id. Start must run before any load so the signal
 * listener is attached; Load calls it if needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Leaderboards;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.View.UI
{
    [Binding]
    public class LeaderboardWindowViewModel : WindowViewModel
    {
        /// <summary>
        /// The leaderboard identifier sent with every request; it can be changed in the inspector.
        /// </summary>
        [EditorAssigned, SerializeField]
        private string leaderboardId = "fitpoints";
        
        [Inject]
        public AvatarLoader AvatarLoader
        {
            get { return _avatarLoader; }
            set
            {
                if (Equals(_avatarLoader, value)) return;
                _avatarLoader = value;
                OnPropertyChanged(nameof(AvatarLoader));
            }
        }

        [Inject]
        public IUserLegal UserLegal
        {
            private get { return _userLegal; }
            set
            {
                if (Equals(_userLegal, value)) return;
                _userLegal = value;
                OnPropertyChanged(nameof(UserLegal));
            }
        }

        [Inject]
        public ISocialManager SocialManager
        {
            private get { return _socialManager; }
            set
            {
                if (Equals(_socialManager, value)) return;
                _socialManager = value;
                OnPropertyChanged(nameof(SocialManager));
            }
        }

        [Binding]
        public bool ErrorHappened
        {
            get { return _errorHappened; }
            set
            {
                if (_errorHappened == value) return;
                _errorHappened = value;
                OnPropertyChanged(nameof(ErrorHappened));
            }
        }
        
        /// <summary>
        /// Changing the loading state also notifies MaySwitchToFriends and MaySwitchToGlobal,
        /// because both are computed from it.
        /// </summary>
        [Binding]
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged(nameof(MaySwitchToFriends));
                OnPropertyChanged(nameof(MaySwitchToGlobal));
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        
        /// <summary>
        /// True while the last response said the player is not connected. Load clears it before
        /// each request, and Connected sets it from the login result.
        /// </summary>
        [Binding]
        public bool IsNotConnectedToSocialNetwork
        {
            get { return _isConnected; }
            set
            {
                if (_isConnected == value) return;
                _isConnected = value;
                OnPropertyChanged(nameof(IsNotConnectedToSocialNetwork));
            }
        }

        [Binding]
        public bool IsFriendsOnly
        {
            get { return _isFriendsOnly; }
            set
            {
                if (_isFriendsOnly == value) return;
                _isFriendsOnly = value;
                OnPropertyChanged(nameof(MaySwitchToFriends));
                OnPropertyChanged(nameof(MaySwitchToGlobal));
                OnPropertyChanged(nameof(IsFriendsOnly));
            }
        }

        /// <summary>
        /// Besides itself, this notifies every property derived from FirstPlace, because the
        /// binding layer cannot detect changes to computed properties.
        /// </summary>
        [Binding]
        public int FirstPlace
        {
            get { return _firstPlace; }
            set
            {
                if (_firstPlace == value) return;
                _firstPlace = value;
                OnPropertyChanged(nameof(HasMoreRecordsUp));
                OnPropertyChanged(nameof(PreviousBatchFirstPlace));
                OnPropertyChanged(nameof(PreviousBatchLastPlace));
                OnPropertyChanged(nameof(NextBatchFirstPlace));
                OnPropertyChanged(nameof(NextBatchLastPlace));
                OnPropertyChanged(nameof(FirstPlace));
            }
        }
        
        [Binding]
        public bool HasMoreRecordsDown
        {
            get { return _hasMoreRecordsDown; }
            set
            {
                if (_hasMoreRecordsDown == value) return;
                _hasMoreRecordsDown = value;
                OnPropertyChanged(nameof(HasMoreRecordsDown));
            }
        }

        /// <summary>
        /// Places start at 1, so a first place above 1 means earlier records exist.
        /// </summary>
        [Binding]
        public bool HasMoreRecordsUp => FirstPlace > 1;

        [Binding]
        public bool MaySwitchToFriends => !IsLoading && !IsFriendsOnly;
        
        [Binding]
        public bool MaySwitchToGlobal => !IsLoading && IsFriendsOnly;

        /// <summary>
        /// Starts as a placeholder with no record; Start replaces it with one built from the
        /// default record.
        /// </summary>
        private LeaderboardRecordViewModel _myRecord = new LeaderboardRecordViewModel();
        [Binding]
        public LeaderboardRecordViewModel MyRecord
        {
            get { return _myRecord; }
            set
            {
                if (Equals(_myRecord, value)) return;
                _myRecord = value;
                OnPropertyChanged(nameof(MyRecord));
            }
        }

        /// <summary>
        /// Replaced as a whole on each response rather than edited in place.
        /// </summary>
        private ObservableList<LeaderboardRecordViewModel> _allRecords = new ObservableList<LeaderboardRecordViewModel>();
        [Binding]
        public ObservableList<LeaderboardRecordViewModel> AllRecords
        {
            get { return _allRecords; }
            set
            {
                if (Equals(_allRecords, value)) return;
                _allRecords = value;
                OnPropertyChanged(nameof(AllRecords));
            }
        }
        
        /// <summary>
        /// Pages are 20 places wide. With FirstPlace 21, the previous page is 1 to 20 and the next
        /// page covers 41 to 60.
        /// </summary>
        [Binding]
        public int PreviousBatchFirstPlace => FirstPlace - 20;

        [Binding]
        public int PreviousBatchLastPlace => FirstPlace - 1;

        [Binding]
        public int NextBatchFirstPlace => FirstPlace + 20;

        [Binding]
        public int NextBatchLastPlace => FirstPlace + 20 + 19;


        [Inject] public Leaderboards Leaderboards { get; set; }

        [Inject]
        public SwitchToAnotherGym SwitchToAnotherGym { get; set; }
        
        [Inject] 
        public LeaderboardUpdatedSignal LeaderboardUpdatedSignal { get; set; }

        [Binding]
        public float ScrollPosition
        {
            get { return _scrollPosition; }
            set
            {
                if (_scrollPosition == value) return;
                _scrollPosition = value;
                OnPropertyChanged(nameof(ScrollPosition));
            }
        }

        private AvatarLoader _avatarLoader;
        private IUserLegal _userLegal;
        private ISocialManager _socialManager;
        private bool _errorHappened;
        private bool _isLoading;
        private bool _isConnected;
        private int _firstPlace;
        private bool _isFriendsOnly;
        private bool _hasMoreRecordsDown;
        private float _scrollPosition;
        /// <summary>
        /// awaken stops Start from running twice. centerAfterLoad records whether the pending
        /// request should scroll to the middle when its response arrives.
        /// </summary>
        private bool awaken;
        private bool centerAfterLoad;
        
        [Binding]
        public void LoadNext20()
        {
            // HasMoreRecordsDown comes from the last response, so this does nothing until a
            // response reports more records.
            if (!HasMoreRecordsDown) return;
            
            Load(firstPlace: NextBatchFirstPlace, friendsOnly: IsFriendsOnly);

            // Sets the scroll to 0, while LoadPrev20 sets it to 1, so the view lands at opposite
            // ends of the new page.
            ScrollPosition = 0;
        }

        [Binding]
        public void LoadPrev20()
        {
            if (!HasMoreRecordsUp) return;
            
            Load(firstPlace: PreviousBatchFirstPlace, friendsOnly: IsFriendsOnly);
            
            ScrollPosition = 1f;
        }
        
        [Binding]
        public void ReloadThis()
        {
            // Passes the stored centering flag, so a reload repeats whatever centering the last
            // request asked for.
            Load(firstPlace: FirstPlace, friendsOnly: IsFriendsOnly, centerAfterLoad: centerAfterLoad);
        }
        
        [Binding]
        public void SwitchToFriends()
        {
            Load(firstPlace: 1, friendsOnly: true);
        }

        [Binding]
        public void SwitchToEveryone()
        {
            Load(firstPlace: 1, friendsOnly: false);
        }
        
        [Binding]
        public void LoadTopOfSelected()
        {
            Load(firstPlace: 1, friendsOnly: IsFriendsOnly);
        }
        
        [Binding]
        public void LoadAroundPlayer()
        {
            // Asks for a page that starts ten places above the player. With place 35 the page
            // starts at 25, and the response is centered by setting ScrollPosition to 0.5.
            Load(firstPlace: MyRecord.PlayerPlace - 10, friendsOnly: IsFriendsOnly, centerAfterLoad: true);
        }

        [Binding]
        public void ConnectedToFacebook()
        {
            Connected(SocialNetworkType.Facebook);
        }

        private void UpdateLeaderboard(LeaderboardData data)
        {
            // Loading ends on any response, so a later Load is accepted even after an error.
            IsLoading = false;
            
            // A null response counts as an error and leaves the previous rows in place.
            if (data == null)
            {
                ErrorHappened = true;
                return;
            }

            ErrorHappened = false;
            
            // When the player is not connected, the rows and the paging state also stay as they
            // were.
            if (data.notConnectedToLeaderboard)
            {
                IsNotConnectedToSocialNetwork = true;
                return;
            }

            IsNotConnectedToSocialNetwork = false;

            var defaultAvatar = Icons.General.DefaultAvatar;
            // Null entries are dropped. A row is marked as the player's when its profile id equals
            // that of the response's own record; no row is marked when there is no own record.
            AllRecords = new ObservableList<LeaderboardRecordViewModel>(data.records
                                                                            .Where(rec => rec != null)
                                                                            .Select(rec =>
                                                                                    {
                                                                                        var isMe = false;
                                                                                        if (data.myRecord != null)
                                                                                            isMe = rec.profileId == data.myRecord.profileId;
                                                                                        
                                                                                        return LeaderboardRecordViewModel.FromRecord(rec, defaultAvatar, isMe);
                                                                                    })
            );
            // Falls back to the default record, so the player's row has a record even when the
            // response lacks one.
            MyRecord = LeaderboardRecordViewModel.FromRecord(data.myRecord ?? LeaderboardRecord.Default, defaultAvatar, true);
            FirstPlace = data.firstIndex;
            HasMoreRecordsDown = data.hasMoreRecords;
            // The friends-only mode comes from the response, which also updates the two flags that
            // allow switching.
            IsFriendsOnly = data.isFriendsOnly;

            if (centerAfterLoad)
                ScrollPosition = .5f;

            // Subscribes each new row, so its gym-switch request reaches OnGymSwitchRequested.
            foreach (var record in AllRecords)
            {
                record.SwitchRequested += OnGymSwitchRequested;
            }

            // Avatar loads start only after MyRecord and AllRecords hold the new rows, because
            // OnAvatarLoaded matches against them when each sprite arrives.
            RefreshAvatars(AllRecords.ToArray());
            RefreshAvatars(MyRecord);
        }

        private void RefreshAvatars(params LeaderboardRecordViewModel[] records)
        {
            foreach (var record in records)
            {
                // OnAvatarLoaded is async void, so this catch sees only exceptions thrown before
                // its first await.
                try
                {
                    OnAvatarLoaded(record.SocialNetwork, record.NetworkId, record.ProfileId);
                }
                catch (Exception)
                {
                    Debug.LogError("Error while loading avatar");
                }
            }
        }

        private async void OnAvatarLoaded(SocialNetworkType socialNetwork, string networkId, string profileId)
        {
            var sprite = await AvatarLoader.GetAvatarAsync(socialNetwork, networkId);
            // When no sprite comes back, the default avatar stays in place.
            if (sprite == null) return;
            
            // Rows are looked up after the await, so the current lists are used. The player's own
            // row and any list row with the same profile both get the sprite.
            var toChange = new List<LeaderboardRecordViewModel>();
            if (profileId == MyRecord.ProfileId)
            {
                toChange.Add(MyRecord);
            }
            toChange.AddRange(AllRecords.Where(model => model.ProfileId == profileId));

            foreach (var record in toChange)
            {
                record.Avatar = sprite;
            }
        }

        private void OnGymSwitchRequested(LeaderboardRecord record)
        {
            // Wraps the clicked row's record in a Player and dispatches the gym switch signal.
            SwitchToAnotherGym.Dispatch(new Player(record));
        }

        private void Load(int firstPlace, bool friendsOnly, bool centerAfterLoad = false)
        {
            // Makes sure the signal listener is attached even when Load runs before this
            // component's own Start, for example from LeaderboardWindow.Start.
            if (!awaken)
                Start();
            
            // Only one request runs at a time. Calls made while loading are ignored, along with
            // their paging and centering.
            if (IsLoading) return;
            
            IsLoading = true;
            IsNotConnectedToSocialNetwork = false;
            
            Leaderboards.RequestLeaderboard(firstPlace, friendsOnly, leaderboardId);

            // The centering flag is stored here for UpdateLeaderboard to read when the response
            // arrives.
            this.centerAfterLoad = centerAfterLoad;
        }
        
        protected override void Start()
        {
            // Load may already have called Start, so a second call from Unity returns at once.
            if (awaken)
                return;
            
            awaken = true;
            base.Start();
            LeaderboardUpdatedSignal.AddListener(UpdateLeaderboard);
            
            // Gives the player's row a default record, so NetworkId and ProfileId work before the
            // first response.
            MyRecord = LeaderboardRecordViewModel.FromRecord(LeaderboardRecord.Default, Icons.General.DefaultAvatar, true);
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Uses a null check because the signal is injected and may not have been set.
            LeaderboardUpdatedSignal?.RemoveListener(UpdateLeaderboard);
        }
        
        /// <summary>
        /// Logs in and syncs with the chosen network, then clears the not-connected flag only if
        /// the state ends as logged in and synced.
        /// </summary>
        private async void Connected(SocialNetworkType socialNetworkType)
        {
            var socialNetwork = SocialManager.Get(socialNetworkType);
            
            await socialNetwork.LoginAndSync(UserLegal);

            IsNotConnectedToSocialNetwork = socialNetwork.State != SocialNetworkState.LoggedInAndSynced;
        }
    }
}

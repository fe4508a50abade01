/*
 * A data-binding view model that shows one player's name, level, avatar and follow state, and
 * raises PropertyChanged whenever a bound value changes. Setup fills it from a Player: the level
 * falls back to the local profile, the follow flags come from the player type and the friends
 * manager, and the avatar loads asynchronously. Between Awake and OnDestroy it listens to the
 * FollowerChanged signal so it can refresh those flags when a follow relation changes. Follow and
 * Unfollow hand the request to the friends manager. IsLoading is cleared again only when
 * SetPlayerType runs, for example from the signal.
 */
using System;
using System.ComponentModel;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using UnityWeld.Binding;
using UnityEngine;
using strange.extensions.mediation.impl;
using Views = strange.extensions.mediation.impl;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    [Binding]
    public class GymOwnerViewModel : Views.View, INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private ILogicPlayerProfile playerProfile;

        /// <summary>
        /// Each injected dependency below works the same way: assigning an instance equal to the
        /// current one does nothing, and any other value raises PropertyChanged under that
        /// property's own name.
        /// </summary>
        [Inject]
        public ILogicPlayerProfile PlayerProfile
        {
            get { return playerProfile; }
            set
            {
                if (Equals(playerProfile, value))
                    return;
                playerProfile = value;
                OnPropertyChanged("PlayerProfile");
            }
        }

        private IServerApi serverApi;

        [Inject]
        public IServerApi ServerApi
        {
            get { return serverApi; }
            set
            {
                if (Equals(serverApi, value))
                    return;
                serverApi = value;
                OnPropertyChanged("ServerApi");
            }
        }

        private IFriendsManager friendsManager;

        [Inject]
        public IFriendsManager FriendsManager
        {
            get { return friendsManager; }
            set
            {
                if (Equals(friendsManager, value))
                    return;
                friendsManager = value;
                OnPropertyChanged("FriendsManager");
            }
        }

        private AvatarLoader avatarLoader;

        [Inject]
        public AvatarLoader AvatarLoader
        {
            get { return avatarLoader; }
            set
            {
                if (Equals(avatarLoader, value))
                    return;
                avatarLoader = value;
                OnPropertyChanged("AvatarLoader");
            }
        }

        private FollowerChanged followerChanged;

        [Inject]
        public FollowerChanged FollowerChanged
        {
            get { return followerChanged; }
            set
            {
                if (Equals(followerChanged, value))
                    return;
                followerChanged = value;
                OnPropertyChanged("FollowerChanged");
            }
        }

        /// <summary>
        /// This is derived from Player, not stored, and is null while no player is set. The Player
        /// setter raises its change notification.
        /// </summary>
        [Binding]
        public string Name => Player?.Name;

        private int level;

        [Binding]
        public int Level
        {
            get { return level; }
            set
            {
                if (level == value)
                    return;
                level = value;
                OnPropertyChanged("Level");
            }
        }

        private Sprite avatar;

        [Binding]
        public Sprite Avatar
        {
            get { return avatar; }
            set
            {
                if (Equals(avatar, value))
                    return;
                avatar = value;
                OnPropertyChanged("Avatar");
            }
        }

        private bool hasAvatar;

        [Binding]
        public bool HasAvatar
        {
            get { return hasAvatar; }
            set
            {
                if (hasAvatar == value)
                    return;
                hasAvatar = value;
                OnPropertyChanged("HasAvatar");
            }
        }

        /// <summary>
        /// Player?.NeedHelp is a nullable bool, and comparing it with true gives false when no
        /// player is set.
        /// </summary>
        [Binding]
        public bool NeedHelp => Player?.NeedHelp == true;

        private bool canBeFollowed;

        [Binding]
        public bool CanBeFollowed
        {
            get { return canBeFollowed; }
            set
            {
                if (canBeFollowed == value)
                    return;
                canBeFollowed = value;
                OnPropertyChanged("CanBeFollowed");
            }
        }

        private bool canBeUnfollowed;

        [Binding]
        public bool CanBeUnfollowed
        {
            get { return canBeUnfollowed; }
            set
            {
                if (canBeUnfollowed == value)
                    return;
                canBeUnfollowed = value;
                OnPropertyChanged("CanBeUnfollowed");
            }
        }

        private bool isSocialNetworksFriend;

        [Binding]
        public bool IsSocialNetworksFriend
        {
            get { return isSocialNetworksFriend; }
            set
            {
                if (isSocialNetworksFriend == value)
                    return;
                isSocialNetworksFriend = value;
                OnPropertyChanged("IsSocialNetworksFriend");
            }
        }

        private bool errorOccured;

        [Binding]
        public bool ErrorOccured
        {
            get { return errorOccured; }
            set
            {
                if (errorOccured == value)
                    return;
                errorOccured = value;
                OnPropertyChanged("ErrorOccured");
            }
        }

        private bool isLoading;

        [Binding]
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading == value)
                    return;
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        private Player player;

        /// <summary>
        /// Private because bindings only read the values derived from it. Its setter also raises
        /// Name and NeedHelp, since their getters read this field and would otherwise not refresh.
        /// </summary>
        private Player Player
        {
            get { return player; }
            set
            {
                if (Equals(player, value))
                    return;
                player = value;
                OnPropertyChanged("Name");
                OnPropertyChanged("NeedHelp");
                OnPropertyChanged("Player");
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The null-conditional skips the subscription when FollowerChanged is null at Awake.
            FollowerChanged?.AddListener(OnFollowerChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the listener stops the signal from calling OnFollowerChanged on this
            // destroyed view.
            FollowerChanged?.RemoveListener(OnFollowerChanged);
        }

        /// <summary>
        /// Expects a non-null player, because Player.Level is read right after the assignment.
        /// Name, level and follow flags appear at once, while Avatar and HasAvatar are set only
        /// after the awaited load returns. Example: a player whose Level is 0 shows
        /// PlayerProfile.level instead.
        /// </summary>
        public async void Setup(Player player)
        {
            Player = player;

            Level = Player.Level;
            if (Level == 0)
                Level = PlayerProfile.level;

            SetPlayerType(Player.Type);

            Avatar = await AvatarLoader.RefreshAvatarFor(player);
            HasAvatar = true;
        }

        /// <summary>
        /// Players are matched by NetworkId, not by reference. When the changed player is the one
        /// shown, all follow flags are recomputed from its new type. When another player became a
        /// Followee, only CanBeFollowed is re-read from FriendsManager.CanAddMoreFollowers. Any
        /// other change leaves this view untouched.
        /// </summary>
        private void OnFollowerChanged(Player player)
        {
            if (Player != null && player.NetworkId == Player.NetworkId)
            {
                SetPlayerType(player.Type);
            }
            else if (player.Type == PlayerType.Followee)
            {
                CanBeFollowed = FriendsManager.CanAddMoreFollowers;
            }
        }

        /// <summary>
        /// For a Friend, IsSocialNetworksFriend becomes true and the method returns early, so
        /// CanBeFollowed and CanBeUnfollowed keep their previous values. Example: a Followee gets
        /// CanBeUnfollowed true and CanBeFollowed from the friends manager, and a Stranger or any
        /// other non-Friend type gets CanBeUnfollowed false.
        /// </summary>
        private void SetPlayerType(PlayerType type)
        {
            IsLoading = false;

            IsSocialNetworksFriend = type == PlayerType.Friend;
            if (type == PlayerType.Friend)
            {
                return;
            }

            CanBeFollowed = FriendsManager.CanAddMoreFollowers;
            CanBeUnfollowed = type == PlayerType.Followee;
        }

        /// <summary>
        /// CanBeFollowed drops to false before the request, so a bound follow action is disabled
        /// until SetPlayerType or OnFollowerChanged sets it again.
        /// </summary>
        [Binding]
        public void Follow()
        {
            IsLoading = true;
            CanBeFollowed = false;
            FriendsManager.Follow(Player);
        }

        [Binding]
        public void Unfollow()
        {
            IsLoading = true;
            CanBeUnfollowed = false;
            FriendsManager.Unfollow(Player);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Drives the friends window. Awake builds the three tab categories and subscribes to
 * SocialFriendsUpdated. Each update gets a premade character prepended and is synced into
 * AllFriends, with one FriendViewModel per NetworkId. The current category then filters it into
 * VisibleItems through RefreshVisibleItems, and changing CurrentTab swaps the category and reruns
 * that filtering. Enabling the window or the network sets IsLoading and requests a friends list;
 * the flag is cleared when a category prepares the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityWeld.Binding;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI.Windows.Friends.Categories;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.View.UI.Windows.Friends
{
	[Binding]
	public class FriendsWindowViewModel : WindowViewModel
	{
		#region Signals

		[Inject] public Logic.Core.Game Game { get; set; }
		[Inject] public IUserLegal UserLegal { get; set; }
		[Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
		[Inject] public IFriendsManager FriendsManager { get; set; }
		[Inject] public ISocialManager SocialManager { get; set; }
		[Inject] public SocialFriendsUpdated SocialFriendsUpdated { get; set; }
		[Inject] public IInjectionBinder Binder { get; set; }
		[Inject] public Constraints Constraints { get; set; }
		[Inject] public DataTables DataTables { get; set; }

		#endregion


		[SerializeField, EditorAssigned]
		protected PlayerDescriptor premadeCharacter;


		private bool _isLoading;

		[Binding]
		public bool IsLoading
		{
			get { return _isLoading; }
			set
			{
				if (_isLoading == value)
					return;

				_isLoading = value;
				OnPropertyChanged("IsLoading");
			}
		}

		[Binding]
		public int ConnectPrize
		{
			get { return DataTables.balanceData.Social.facebookConnectReward; }
		}

		[Binding]
		public string Title
		{
			get { return CurrentCategory.Title; }
		}

		[Binding]
		public string StatusLine
		{
			get { return CurrentCategory.StatusLine; }
		}

		private bool _isFacebookConnected;

		[Binding]
		public bool IsFacebookConnected
		{
			get { return _isFacebookConnected; }
			set
			{
				if (_isFacebookConnected == value)
					return;

				_isFacebookConnected = value;
				OnPropertyChanged("IsFacebookConnected");
			}
		}


		private bool _noMoreFriendSuggestions;

		[Binding]
		public bool NoMoreFriendSuggestions
		{
			get { return _noMoreFriendSuggestions; }
			set
			{
				if (_noMoreFriendSuggestions == value)
					return;

				_noMoreFriendSuggestions = value;
				OnPropertyChanged("NoMoreFriendSuggestions");
			}
		}


		private bool _canInviteFriends;

		[Binding]
		public bool CanInviteFriends
		{
			get { return _canInviteFriends; }
			set
			{
				if (_canInviteFriends == value)
					return;

				_canInviteFriends = value;
				OnPropertyChanged("CanInviteFriends");
			}
		}


		private bool _noFollowersYet;

		[Binding]
		public bool NoFollowersYet
		{
			get { return _noFollowersYet; }
			set
			{
				if (_noFollowersYet == value)
					return;

				_noFollowersYet = value;
				OnPropertyChanged("NoFollowersYet");
			}
		}


		private bool _scrollInitialLock = true;

		[Binding]
		public bool ScrollInitialLock
		{
			get { return _scrollInitialLock; }
			set
			{
				if (_scrollInitialLock == value)
					return;

				_scrollInitialLock = value;
				OnPropertyChanged("ScrollInitialLock");
			}
		}

		[Binding]
		public int CurrentTab
		{
			get { return (int)CurrentCategory.Type; }
			set
			{
				if (CurrentTab == value)
					return;

				// The value must map to a type in Categories, because CategoryByType uses First,
				// which throws InvalidOperationException otherwise; Unknown therefore cannot be
				// set here.
				CurrentCategory = CategoryByType((FriendsTabType)value);
				CurrentCategory.PrepareWindow();
				OnPropertyChanged("CurrentTab");
			}
		}

		[Binding]
		public ObservableList<FriendViewModel> VisibleItems { get; } = new ObservableList<FriendViewModel>();


		private List<FriendsTabCategory> Categories;

		/// <summary>
		/// Starts as NullCategory so that Title, StatusLine and CurrentTab work, and PrepareWindow
		/// does nothing, before a tab is chosen.
		/// </summary>
		private FriendsTabCategory _currentCategory = new NullCategory();
		private FriendsTabCategory CurrentCategory
		{
			get { return _currentCategory; }
			set
			{
				if (Equals(_currentCategory, value))
					return;

				_currentCategory = value;
				OnPropertyChanged("Title");
				OnPropertyChanged("StatusLine");
				OnPropertyChanged("CurrentTab");
				OnPropertyChanged("CurrentCategory");
			}
		}


		private List<FriendViewModel> _allFriends = new List<FriendViewModel>();
		public List<FriendViewModel> AllFriends
		{
			get { return _allFriends; }
			private set
			{
				if (Equals(_allFriends, value))
					return;

				_allFriends = value;
				OnPropertyChanged("AllFriends");
			}
		}

		private FriendsTabCategory CategoryByType(FriendsTabType type)
		{
			return Categories.First(category => category.Type == type);
		}



		protected override void Awake()
		{
			base.Awake();

			Categories = new List<FriendsTabCategory>
			{
				new FriendsCategory(this),
				new FollowersCategory(this),
				new FindFriendsCategory(this)
			};

			SocialFriendsUpdated.AddListener(OnFriendsUpdated);
			Reset();
			// Runs one update with an empty list so the premade character is in AllFriends before
			// any network data arrives.
			OnFriendsUpdated(new List<Player>());
		}

		private void Reset()
		{
			VisibleItems.Clear();
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			IsLoading = true;
			FriendsManager.FriendsRequested();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			// Iterates a copy because the loop removes from VisibleItems; marking each row
			// Disposed keeps late avatar loads from being applied.
			foreach (var viewModel in VisibleItems.ToList())
			{
				viewModel.Disposed = true;
				VisibleItems.Remove(viewModel);
			}
		}

		private void OnFriendsUpdated([NotNull, ItemNotNull] List<Player> players)
		{
			// Changes the caller's list: the premade character is added at index 0 of the list
			// passed in.
			players.Insert(0, new Player(premadeCharacter));
			SyncAllFriends(players);
			CurrentCategory.PrepareWindow();
			// Only the plain LoggedIn state enables invites; LoggedInAndSynced does not.
			CanInviteFriends = SocialManager.IsInitialized && SocialManager.Get<FacebookNetwork>().State == SocialNetworkState.LoggedIn;
		}

		private void SyncAllFriends([NotNull] List<Player> players)
		{
			// The first pass drops entries whose player vanished or changed Type, so a player
			// moving from Followee to Friend gets a fresh view model. It walks a copy because it
			// removes from AllFriends.
			foreach (var viewModel in AllFriends.ToList())
			{
				var player = players.FirstOrDefault(p => p.NetworkId == viewModel.Player.NetworkId);
				// An entry with the same NetworkId and Type is kept together with its existing
				// Player object.
				if (player == null || player.Type != viewModel.Player.Type)
				{
					AllFriends.Remove(viewModel);
					viewModel.UnfollowRequested -= Unfollow;
				}
			}

			// The second pass adds a view model for each NetworkId not yet present, and since
			// AllFriends grows inside the loop, duplicate ids yield one entry. Injection must come
			// before Setup because Setup uses AvatarLoader. Example: holding A(Friend) and
			// B(Followee) and receiving A(Friend), B(Friend), C(Stranger) leaves A plus a new B
			// and C.
			foreach (var player in players)
			{
				if (AllFriends.All(model => model.Player.NetworkId != player.NetworkId))
				{
					var friendViewModel = new FriendViewModel();
					Binder.injector.Inject(friendViewModel);
					friendViewModel.Setup(player);
					friendViewModel.UnfollowRequested += Unfollow;
					AllFriends.Add(friendViewModel);
				}
			}
		}

		/// <summary>
		/// Diffs by NetworkId instead of replacing the list, so rows that stay visible keep their
		/// state. Example: with A and B visible and B and C filtered, A is disposed and removed, B
		/// is kept and C is appended. Added rows get Disposed reset because a row hidden earlier
		/// may come back.
		/// </summary>
		public void RefreshVisibleItems(List<FriendViewModel> filtered)
		{
			var oldItems = VisibleItems.ToList();

			foreach (var viewModel in oldItems)
			{
				if (filtered.All(p => p.Player.NetworkId != viewModel.Player.NetworkId))
				{
					viewModel.Disposed = true;
					VisibleItems.Remove(viewModel);
				}
			}

			foreach (var player in filtered)
			{
				if (oldItems.All(model => model.Player.NetworkId != player.Player.NetworkId))
				{
					player.Disposed = false;
					VisibleItems.Add(player);
				}
			}
		}

		private void Unfollow(FriendViewModel friend)
		{
			// The row leaves the list before the user answers, and both dialog outcomes reopen the
			// friends window on the Followers tab.
			IsLoading = true;
			VisibleItems.Remove(friend);
			var confirmWnd = UnityEngine.Object.FindObjectOfType<GUIRoot>().confirmWnd;
			confirmWnd.OnCustom(Loc.Get("idUnfollowConfirmHeader"), Loc.Get("idUnfollowConfirmQuestion"));
			confirmWnd.OnConfirm = async () =>
			{
				var task = FriendsManager.Unfollow(friend.Player);
				// Dispatched before the await, so the window request does not wait for the
				// unfollow call to finish.
				WindowWithOptionsRequest.Dispatch(new FriendsList(), new FriendWindowOptions { Category = FriendsTabType.Followers });
				await task;
			};
			confirmWnd.OnCancel = () =>
			{
				WindowWithOptionsRequest.Dispatch(new FriendsList(), new FriendWindowOptions { Category = FriendsTabType.Followers });
			};
		}

		#region Bindings

		[Binding]
		public async void TryConnectFacebook()
		{
			IsLoading = true;
			var fb = SocialManager.Get<FacebookNetwork>();
			await fb.LoginAndSync(UserLegal);
			// IsLoading is cleared whatever the result; only a synced login marks Facebook connected.
			IsLoading = false;
			if (fb.State == SocialNetworkState.LoggedInAndSynced)
			{
				IsFacebookConnected = true;
			}
		}

		[Binding]
		public void Invite()
		{
		}


		#endregion

		protected override void OnDestroy()
		{
			base.OnDestroy();
			SocialFriendsUpdated?.RemoveListener(OnFriendsUpdated);
		}


		protected override void OnNetworkDisabled()
		{
			// Keeps only entries whose Player.IsLina is true and switches to the Friends tab. The
			// CurrentCategory setter only raises notifications; unlike CurrentTab, it does not
			// call PrepareWindow.
			AllFriends = new List<FriendViewModel>(AllFriends.Where(model => model.Player.IsLina));
			CurrentCategory = CategoryByType(FriendsTabType.Friends);
		}

		protected override void OnNetworkEnabled()
		{
			// Same request as OnEnable; IsLoading stays true until the next friends update
			// prepares the window.
			IsLoading = true;
			FriendsManager.FriendsRequested();
		}
	}
}

/*
 * Bindable view model for one player row in the friends window. The owner injects AvatarLoader and
 * SwitchToAnotherGym, then calls Setup, which stores the Player and loads its avatar
 * asynchronously. Name, NeedHelp, Level and CanBeUnfollowed read straight from that Player. Visit
 * dispatches a gym switch, and Unfollow raises UnfollowRequested for the owner to handle. The
 * owner sets Disposed when the row leaves the list.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using UnityWeld.Binding;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.View.UI.Windows.Friends
{
	[Binding]
	public class FriendViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private AvatarLoader _avatarLoader;

		[Inject]
		public AvatarLoader AvatarLoader
		{
			get { return _avatarLoader; }
			set
			{
				if (Equals(_avatarLoader, value))
					return;

				_avatarLoader = value;
				OnPropertyChanged("AvatarLoader");
			}
		}

		private SwitchToAnotherGym _switchToAnotherGym;

		[Inject]
		public SwitchToAnotherGym SwitchToAnotherGym
		{
			get { return _switchToAnotherGym; }
			set
			{
				if (Equals(_switchToAnotherGym, value))
					return;

				_switchToAnotherGym = value;
				OnPropertyChanged("SwitchToAnotherGym");
			}
		}

		[Binding]
		public string Name
		{
			get { return Player.Name; }
		}

		[Binding]
		public bool NeedHelp
		{
			get { return Player.NeedHelp; }
		}

		[Binding]
		public int Level
		{
			get { return Player.Level; }
		}

		private bool _hasAvatar;
		[Binding]
		public bool HasAvatar
		{
			get { return _hasAvatar; }
			private set
			{
				if (_hasAvatar == value)
					return;

				_hasAvatar = value;
				OnPropertyChanged("HasAvatar");
			}
		}

		private Sprite _avatar;
		[Binding]
		public Sprite Avatar
		{
			get { return _avatar; }
			private set
			{
				if (Equals(_avatar, value))
					return;

				_avatar = value;
				OnPropertyChanged("Avatar");
			}
		}

		[Binding]
		public bool CanBeUnfollowed
		{
			get { return Player.Type == PlayerType.Followee; }
		}

		private Player _player;

		public Player Player
		{
			get { return _player; }
			// Raises change events for every binding derived from Player, since those getters hold
			// no state of their own.
			private set
			{
				if (Equals(_player, value))
					return;

				_player = value;
				OnPropertyChanged("Name");
				OnPropertyChanged("NeedHelp");
				OnPropertyChanged("Level");
				OnPropertyChanged("CanBeUnfollowed");
				OnPropertyChanged("Player");
			}
		}

		/// <summary>
		/// Starts with an empty handler, so Invoke in Unfollow does not hit a null delegate when
		/// nothing has subscribed.
		/// </summary>
		public event Action<FriendViewModel> UnfollowRequested = a => { };

		private bool _disposed;

		public bool Disposed
		{
			get { return _disposed; }
			set
			{
				if (_disposed == value)
					return;

				_disposed = value;
				OnPropertyChanged("Disposed");
			}
		}

		/// <summary>
		/// Player is set before the await, so the text bindings update at once and the avatar
		/// arrives later. If the row was disposed in the meantime, or no sprite came back, Avatar
		/// and HasAvatar stay unchanged.
		/// </summary>
		public async void Setup(Player player)
		{
			Player = player;
			var avatar = await AvatarLoader.RefreshAvatarFor(player);
			if (!Disposed && avatar != null)
			{
				Avatar = avatar;
				HasAvatar = true;
			}
		}

		#region Binding

		[Binding]
		public void Visit()
		{
			SwitchToAnotherGym.Dispatch(Player);
		}

		[Binding]
		public void Unfollow()
		{
			UnfollowRequested.Invoke(this);
		}

		#endregion

		public virtual void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}

/*
 * Base for one tab of the friends window: each subclass names a PlayerType, and Filter keeps only
 * friends of that type. PrepareWindow pushes the filtered list to the shared window view model and
 * resets its status flags. It then lets the subclass adjust those flags in OnCategoryShown.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social.Networks;

namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
	public abstract class FriendsTabCategory
	{
		protected FriendsWindowViewModel Window;

		public abstract FriendsTabType Type { get; }
		public abstract string Title { get; }
		public abstract string StatusLine { get; }
		protected abstract PlayerType VisibleType { get; }

		public FriendsTabCategory(FriendsWindowViewModel friendsWindowViewModel)
		{
			Window = friendsWindowViewModel;
		}

		public List<FriendViewModel> Filter(List<FriendViewModel> friends)
		{
			return friends.Where(model => model.Player.Type == VisibleType).ToList();
		}

		public virtual void PrepareWindow()
		{
			Window.RefreshVisibleItems(Filter(Window.AllFriends));
			Window.IsFacebookConnected = true;
			Window.IsLoading = false;
			Window.NoFollowersYet = false;
			Window.NoMoreFriendSuggestions = false;
			// Runs last so that a flag set by the subclass overrides the defaults set just above.
			OnCategoryShown();
		}

		protected virtual void OnCategoryShown()
		{
		}
	}
}

/*
 * Friends-window tab that lists players of type Followee, shows their count against the configured
 * followers limit, and flags the window when that list is empty.
 */
using System.Linq;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
	public class FollowersCategory : FriendsTabCategory
	{
		public override FriendsTabType Type
		{
			get { return FriendsTabType.Followers; }
		}


		public override string Title
		{
			get { return Loc.Get("idFollowers"); }
		}

		public override string StatusLine
		{
			get
			{
				// With three Followee entries and a limit of 50 this reads "3/50"; the count runs
				// over AllFriends, not only the visible items.
				return $"{Window.AllFriends.Count(model => model.Player.Type == PlayerType.Followee)}/{Window.Constraints.FollowersLimit}";
			}
		}

		protected override PlayerType VisibleType
		{
			get { return PlayerType.Followee; }
		}

		public FollowersCategory(FriendsWindowViewModel friendsWindowViewModel) : base(friendsWindowViewModel)
		{
		}

		protected override void OnCategoryShown()
		{
			if (Window.AllFriends.Count(model => model.Player.Type == PlayerType.Followee) == 0)
				Window.NoFollowersYet = true;
		}
	}
}

/*
 * Friends-window tab that lists players of type Stranger as suggestions. Its status line counts
 * down to the friends manager's next refresh, and showing it flags the window when no strangers
 * remain.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
	public class FindFriendsCategory : FriendsTabCategory
	{
		public override FriendsTabType Type
		{
			get { return FriendsTabType.FindFriends; }
		}

		public override string Title
		{
			get { return Loc.Get("idFindFriends"); }
		}

		public override string StatusLine
		{
			get
			{
				var nextRefreshTime = Window.FriendsManager.NextRefreshTime;
				// Once the refresh time has passed, "..." is shown instead of a negative
				// countdown; with 90 seconds left, the formatter receives a 90-second TimeSpan.
				if (nextRefreshTime < DateTime.UtcNow)
					return "...";

				return Loc.Get("sportAgencyRefresh") + " " + PrintHelper.ToShortTimeString(nextRefreshTime - DateTime.UtcNow);
			}
		}

		protected override PlayerType VisibleType
		{
			get { return PlayerType.Stranger; }
		}

		public FindFriendsCategory(FriendsWindowViewModel friendsWindowViewModel) : base(friendsWindowViewModel)
		{
		}

		protected override void OnCategoryShown()
		{
			if (Window.AllFriends.Count(model => model.Player.Type == PlayerType.Stranger) == 0)
				Window.NoMoreFriendSuggestions = true;
		}
	}
}

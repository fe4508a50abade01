/*
 * Friends-window tab that lists players of type Friend and has no status line. When shown, it logs
 * the Facebook network state and decides whether the window counts as Facebook-connected.
 */
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
	public class FriendsCategory : FriendsTabCategory
	{
		public override FriendsTabType Type
		{
			get { return FriendsTabType.Friends; }
		}

		public override string Title
		{
			get { return Loc.Get("idFriendsHeader"); }
		}

		public override string StatusLine
		{
			get { return ""; }
		}

		protected override PlayerType VisibleType
		{
			get { return PlayerType.Friend; }
		}

		public FriendsCategory(FriendsWindowViewModel friendsWindowViewModel) : base(friendsWindowViewModel)
		{
		}

		protected override void OnCategoryShown()
		{
			Debug.LogWarning($"Opening window with friends, fb state {Window.SocialManager.Get<FacebookNetwork>().State}");
			// Overrides the true set by PrepareWindow: the flag stays true when offline or outside
			// main game mode, and otherwise only when Facebook is LoggedInAndSynced.
			Window.IsFacebookConnected = Window.InternetUnavailable || !Window.Game.IsInMainMode || Window.SocialManager.Get<FacebookNetwork>().State == SocialNetworkState.LoggedInAndSynced;
		}
	}
}

/*
 * Declares the friends list window and its options type. When the window parses its options, it
 * copies the tab category and the scroll-lock flag onto the view model. DefaultOptions supplies
 * the friends tab as the fallback category.
 */
namespace GalraLio.MyGym.View.UI.Windows.Friends
{
    using Core.Network.Friends;
    using General;
    using UI.WindowTypes;

    public class FriendsWindow : Window<FriendsWindowViewModel, FriendWindowOptions>
    {
        public override WindowType Type => new FriendsList();

        protected override FriendWindowOptions DefaultOptions => new FriendWindowOptions{Category = FriendsTabType.Friends};

        protected override void ParseOptions(FriendWindowOptions opts)
        {
            Debug.Log($"Parsing optins...{opts.Category}");
            // The view model receives the enum's underlying integer rather than the enum itself.
            ViewModel.CurrentTab = (int)opts.Category;
            ViewModel.ScrollInitialLock = opts.LockScroll;
        }
    }

    public class FriendWindowOptions : IWindowOptions
    {
        public bool LockScroll { get; set; }
        public FriendsTabType Category { get; set; }
    }
}

/*
 * Placeholder tab used before any real tab is chosen: its Type is Unknown, its texts are empty,
 * and it is built with a null window.
 */
using GalraLio.MyGym.Core.Network.Friends;

namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
	public class NullCategory : FriendsTabCategory
	{
		public NullCategory() : base(null)
		{
		}

		public override FriendsTabType Type
		{
			get { return FriendsTabType.Unknown; }
		}

		public override string Title
		{
			get { return ""; }
		}

		public override string StatusLine
		{
			get { return ""; }
		}

		protected override PlayerType VisibleType { get; }

		/// <summary>
		/// Left empty so the base implementation never dereferences the null Window.
		/// </summary>
		public override void PrepareWindow()
		{
		}
	}
}

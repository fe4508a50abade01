/*
 * Settings passed to the offer wall reward window: an optional finished item, a callback run on
 * close, and a spend delegate.
 */
using System;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.OfferWall
{
	public class OfferWallRewardWindowOptions : IWindowOptions
	{
		public InAppItem Item { get; set; }
		public Action OnCloseAction { get; set; }
		public Func<int, bool> TrySpend { get; set; }
	}
}

/*
 * Shows the offer wall reward popup. The options either carry a finished purchase to show at once
 * or leave the view model listening for the purchase result, and the caller's close callback runs
 * once closing starts.
 */
using System;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.OfferWall
{
	public class OfferWallRewardWindow : Window<OfferWallRewardWindowViewModel, OfferWallRewardWindowOptions>
	{
		public override WindowType Type { get { return new OfferWallReward(); } }

		Action optsOnCloseAction;

		protected override OfferWallRewardWindowOptions DefaultOptions { get { return new OfferWallRewardWindowOptions(); } }

		protected override void ParseOptions(OfferWallRewardWindowOptions opts)
		{
			optsOnCloseAction = opts.OnCloseAction;
			// A null Item means the purchase is still pending, so the view model subscribes to the
			// transaction signals instead.
			if (opts.Item != null)
			{
				ViewModel.OnTransactionComplete(opts.Item);
			}
			else
			{
				ViewModel.WaitForTransactionEnd();
			}
		}

		public override void BeforeClose()
		{
			base.BeforeClose();
			if (optsOnCloseAction != null) optsOnCloseAction();
		}

		public override void OnBackgroundClick()
		{
			// Background clicks are ignored until the view model marks the window closable.
			if (!ViewModel.CanCloseWindow) return;
			ViewModel.CloseWindow();
		}
	}
}

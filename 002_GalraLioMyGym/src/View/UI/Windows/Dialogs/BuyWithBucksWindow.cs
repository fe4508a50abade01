/*
 * Shows a pop-up dialog for paying a currency shortage with bucks. The caller fills a
 * BuyWithBucksWindowOptions, and ParseOptions copies each option onto the window's view model,
 * wrapping the shortage list in an ItemPriceViewModel for display. The window opens and closes
 * without closing any other window.
 */
using UnityEngine;
using System.Collections.Generic;
using GalraLio.MyGym;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Core.Strange.Commands;

namespace GalraLio.MyGym.View.UI.Windows.Dialogs
{
	public class BuyWithBucksWindow : Window<BuyWithBucksWindowViewModel, BuyWithBucksWindowOptions>
	{
		public override WindowType Type { get { return new GalraLio.MyGym.View.UI.WindowTypes.BuyWithBucks(); } }
		public override bool IsPopUp { get { return true; } }
		public override bool CloseAllOnHide { get { return false; } }
		public override bool CloseAllOnShow { get { return false; } }

		/// <summary>
		/// Used when no options are supplied, so Shortage and both callbacks stay null and
		/// FitBucksAmount is 0.
		/// </summary>
		protected override BuyWithBucksWindowOptions DefaultOptions => new BuyWithBucksWindowOptions();

		protected override void ParseOptions(BuyWithBucksWindowOptions opts)
		{
			ViewModel.Price = new ItemPriceViewModel(opts.Shortage);
			ViewModel.OnCancel = opts.OnCancel;
			ViewModel.OnConfirm = opts.OnConfirm;
			ViewModel.ShowCancel = opts.ShowCancel;
			ViewModel.FitBucksAmount = opts.FitBucksAmount;
		}
	}

	public class BuyWithBucksWindowOptions : IWindowOptions
	{
		public List<ICurrency> Shortage { get; set; }
		public int FitBucksAmount { get; set; }
		public bool ShowCancel { get; set; }
		public System.Action OnConfirm { get; set; }
		public System.Action OnCancel { get; set; }
	}
}

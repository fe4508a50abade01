/*
 * Base view model for a special offer panel. The offers window calls the sealed Init with an offer
 * and a close callback; if the offer is a SpecialOffer, Init fills the header, in-game price and
 * shop item and then hands off to the subclass's abstract Init. Buy sends the purchase signal with
 * the offer and that callback, Close raises OfferViewed, and TimeLeft is reported as changed
 * whenever the offer or the clock service changes.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
	[Binding]
	public abstract class BaseOfferViewModel : OfferViewModelWithAnalytics, INotifyPropertyChanged
	{
		private TryToBuyInGameOffer tryToBuyInGameOffer;

		private IDateTime dateTime;

		protected abstract void Init(SpecialOffer offer, OfferShopItem shopItem);

		[Inject]
		public TryToBuyInGameOffer TryToBuyInGameOffer
		{
			get { return tryToBuyInGameOffer; }
			set
			{
				if (object.Equals(tryToBuyInGameOffer, value)) return;
				tryToBuyInGameOffer = value;
				OnPropertyChanged("TryToBuyInGameOffer");
			}
		}

		[UnityEngine.SerializeField]
		bool _useMissingFormatter;

		[UnityEngine.SerializeField]
		private UnlockWindow.ColorTriad _colors;

		[Inject]
		public IDateTime DateTime
		{
			get { return dateTime; }
			set
			{
				if (object.Equals(dateTime, value)) return;
				dateTime = value;
				// TimeLeft reads DateTime, so its bindings refresh when the clock service is
				// replaced.
				OnPropertyChanged("TimeLeft");
				OnPropertyChanged("DateTime");
			}
		}

		[Inject]
		public IWallet Wallet { get; set; }

		[Inject]
		public IStorage Storage { get; set; }

		[UnityEngine.SerializeField]
		[EditorAssigned]
		private string _viewId;
		public sealed override string ViewId { get { return _viewId; } }

		private Action _closingAction;
		public Action ClosingAction
		{
			private get { return _closingAction; }
			set
			{
				if (object.Equals(_closingAction, value)) return;
				_closingAction = value;
				OnPropertyChanged("ClosingAction");
			}
		}

		private OfferShopItem _shopItem;

		private string header;

		/// <summary>
		/// Placeholder offer with empty info, so bound getters such as IsIAP and TimeLeft work
		/// before Init runs.
		/// </summary>
		private SpecialOffer offer = new SpecialOffer(SpecialOfferInfo.Empty, SpecialOfferState.Waiting, false);

		private ItemPriceViewModel inGamePriceView = ItemPriceViewModel.Default;

		private SpecialOffer Offer
		{
			get { return offer; }
			set
			{
				if (object.Equals(offer, value)) return;
				offer = value;
				// IsIAP and TimeLeft are both computed from the offer, so they are refreshed along
				// with it.
				OnPropertyChanged("IsIAP");
				OnPropertyChanged("TimeLeft");
				OnPropertyChanged("Offer");
			}
		}

		[Binding]
		public string Header
		{
			get { return header; }
			private set
			{
				if (string.Equals(header, value)) return;
				header = value;
				OnPropertyChanged("Header");
			}
		}

		[Binding]
		public bool IsIAP { get { return Offer.IsIAP; } }

		[Binding]
		public ItemPriceViewModel InGamePriceView
		{
			get { return inGamePriceView; }
			set
			{
				if (object.Equals(inGamePriceView, value)) return;
				inGamePriceView = value;
				OnPropertyChanged("InGamePriceView");
			}
		}

		[Binding]
		public string TimeLeft
		{
			get
			{
				var expire = Offer.Info.Limit.ExpirationTime;
				// An expiration in the future returns the remaining span formatted, so ten minutes
				// ahead formats a ten-minute span; a past expiration returns the localised
				// idLastChance text.
				if (expire > DateTime.UtcNow)
				{
					return PrintHelper.GetTimeString(expire - DateTime.UtcNow);
				}
				return Loc.Get("idLastChance");
			}
		}

		public sealed override bool TryDestroying()
		{
			// Always destroys at once and reports success.
			Destroy(gameObject);
			return true;
		}

		public sealed override event Action OfferViewed;

		public sealed override void Init(IOffer next, Action sendOffersWindowClosed)
		{
			base.Init(next, sendOffersWindowClosed);
			Offer = next as SpecialOffer;
			// For an offer that is not a SpecialOffer, Init stops after the base setup, and the
			// header, price and subclass Init are left untouched.
			if (Offer == null) return;
			_shopItem = Offer.ShopItem;
			ClosingAction = sendOffersWindowClosed;
			Header = Loc.Get(Offer.Info.LocalisationHeaderKey);
			// Only in-game offers get a price view; with _useMissingFormatter, resource and
			// currency totals are formatted against storage and wallet using the serialized
			// colours.
			if (!IsIAP)
			{
				InGamePriceView = _useMissingFormatter ? new ItemPriceViewModel(Offer.ItemPrice, new UnlockWindow.ResourcesTotalFormatter() { LogicStorage = Storage, Colors = _colors },
					new UnlockWindow.CurrencyTotalFormatter() { Wallet = Wallet, Colors = _colors }) : new ItemPriceViewModel(Offer.ItemPrice);
			}
			Init(Offer, _shopItem);
		}

		[Binding]
		public void Close()
		{
			if (OfferViewed != null) OfferViewed();
		}

		[Binding]
		public void Buy()
		{
			// The closing action is passed with the offer to the purchase signal's listeners.
			TryToBuyInGameOffer.Dispatch(Offer, ClosingAction);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}

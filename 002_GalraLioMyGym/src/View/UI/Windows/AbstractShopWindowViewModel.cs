/*
 * Backs a shop window that shows either a list of categories or the items of one category, bound
 * to the UI through UnityWeld. Subclasses supply the title, room, shop and category models.
 * ShowCategories builds the category dictionary, flags categories with new items and lets the
 * subclass lock them. ShowCategory fills CurrentItems with injected item view models and marks
 * that category's new items as seen. CategoriesShown and CurrentCategory together drive the
 * spinner, the back button and the title. Coin and bucks totals are reread from the wallet on each
 * view switch, and on every ItemBought signal while the window is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Customize;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityWeld.Binding;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.View.UI.Windows {
	[Binding]
	public abstract class AbstractShopWindowViewModel : WindowViewModel {
		private bool categoriesShown;
		private bool scrollLocked;
		private float scrollPosition;
		private int coins;
		private int bucks;
		private bool isCustomizeAvailable;
		private Dictionary<ShopItemType, ShopCategoryViewModel> categories;
		private ShopCategoryViewModel currentCategory;

		[Binding]
		public ObservableList<ShopItemViewModel> CurrentItems { get; } = new ObservableList<ShopItemViewModel>();

		[Binding]
		public string WindowTitle => CurrentCategory?.WindowTitle ?? Loc.Get(Title);

		[Binding]
		public bool CategoriesShown
		{
			get => categoriesShown;
			set
			{
				if( categoriesShown == value ) return;
				categoriesShown = value;
				// SpinnerVisible is computed from this flag, so the UI must be told it changed as
				// well.
				OnPropertyChanged( "SpinnerVisible" );
				OnPropertyChanged( "CategoriesShown" );
			}
		}

		[Binding]
		public bool ScrollLocked
		{
			get => scrollLocked;
			set
			{
				if( scrollLocked == value ) return;
				scrollLocked = value;
				OnPropertyChanged( "ScrollLocked" );
			}
		}

		[Binding]
		public float ScrollPosition
		{
			get => scrollPosition;
			set
			{
				if( scrollPosition == value ) return;
				scrollPosition = value;
				OnPropertyChanged( "ScrollPosition" );
			}
		}

		[Binding]
		public void Close() { ReadyToClose(); }
		
		[Inject]
		public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
		
		[Inject]
		public ShoppingProvider ShoppingProvider { get; set; }
		
		[Inject]
		public IAnalytics Analytics { get; set; }
		
		[Inject]
		public IWallet Wallet { get; set; }
		
		[Inject]
		public ItemBought ItemBought { get; set; }
		
		[Inject]
		public IInjectionBinder Binder { get; set; }

		[Binding]
		public int Coins
		{
			get => coins;
			set
			{
				if( coins == value ) return;
				coins = value;
				OnPropertyChanged( "Coins" );
			}
		}

		[Binding]
		public int Bucks
		{
			get => bucks;
			set
			{
				if( bucks == value ) return;
				bucks = value;
				OnPropertyChanged( "Bucks" );
			}
		}

		[Binding]
		public bool BackButtonEnabled => CurrentCategory != null;

		/// <summary>
		/// The spinner shows only in the in-between state where neither the list nor a category is
		/// up, for example before the first ShowCategories.
		/// </summary>
		[Binding]
		public bool SpinnerVisible => CategoriesShown == false && CurrentCategory == null;

		[Binding]
		public bool IsCustomizeAvailable
		{
			get => isCustomizeAvailable;
			set
			{
				if( isCustomizeAvailable == value ) return;
				isCustomizeAvailable = value;
				OnPropertyChanged( "IsCustomizeAvailable" );
			}
		}

		protected abstract string Title { get; }
		protected abstract RoomType RoomToCustomize { get; }
		protected abstract IEnumerable<ShopCategoryViewModel> CategoryModels { get; }
		protected abstract void OnShowCategories();

		protected Dictionary<ShopItemType, ShopCategoryViewModel> Categories
		{
			get => categories;
			set
			{
				if( Equals( categories, value ) ) return;
				categories = value;
				OnPropertyChanged( "Categories" );
			}
		}

		protected ShopCategoryViewModel CurrentCategory
		{
			get => currentCategory;
			set
			{
				if( Equals( currentCategory, value ) ) return;
				currentCategory = value;
				// Each derived binding that reads CurrentCategory is raised here, because the UI
				// cannot detect those changes on its own.
				OnPropertyChanged( "WindowTitle" );
				OnPropertyChanged( "BackButtonEnabled" );
				OnPropertyChanged( "SpinnerVisible" );
				OnPropertyChanged( "CurrentCategory" );
			}
		}

		protected abstract Shop Shop { get; }

		[Binding]
		public void SwitchToCustomize()
		{
			// When customizing is unavailable the call does nothing and gives no feedback.
			if( IsCustomizeAvailable )
				WindowWithOptionsRequest.Dispatch( new GymCustomize(), new GymCustomizeWindowOptions
				{ Type       = GymCustomizationType.FloorPainting,
					Room     = RoomToCustomize } );
		}

		[Binding]
		public void OnCoinsClicked()
		{
			Analytics.DetailedGameEvent( "Bank Open", "From", "Shop" );
			WindowWithOptionsRequest.Dispatch( new Bank(), new BankWindowOptions
				{ Currency = CurrencyType.Coins } );
		}
		
		[Binding]
		public void OnBucksClicked()
		{
			Analytics.DetailedGameEvent( "Bank Open", "From", "Shop" );
			WindowWithOptionsRequest.Dispatch( new Bank(), new BankWindowOptions
				{ Currency = CurrencyType.FitBucks } );
		}

		[Binding]
		public void OnBackClicked() { ShowCategories(); }

		[Binding]
		public void ShowCategories()
		{
			RefreshCurrencies();

			// The open category is cleared first, so the back button hides and the title reverts
			// before the list is rebuilt.
			CurrentCategory = null;
			var categories  = new Dictionary<ShopItemType, ShopCategoryViewModel>();
			var itemTypes   = ShoppingProvider.GetNew();
			foreach( var viewModel in CategoryModels )
			{
				var type = viewModel.Type;
				// A category is flagged as soon as any entry from GetNew names its type; for
				// example, two new entries in one category flag only that category.
				viewModel.HasUpdates = itemTypes.Any( info => info.category == type );
				UpdateLock( viewModel );
				// Add throws if CategoryModels yields two models with the same Type.
				categories.Add( type, viewModel );
			}
			// The subclass hook runs after every model's flags and locks are set, but before
			// Categories is replaced and the list is shown.
			OnShowCategories();
			Categories = categories;
			CategoriesShown = true;
		}

		protected void ShowCategory( ShopCategoryViewModel category )
		{
			RefreshCurrencies();
			UpdateLock( category );
			// A locked category leaves the current view untouched, although the currency totals
			// have already been refreshed.
			if( category.IsLocked )
				return;
			CurrentItems.Clear();
			// Turning the list off before CurrentCategory is set leaves the spinner visible while
			// the items load.
			CategoriesShown = false;
			foreach( var item in category.GetItems( Shop, ShoppingProvider ) )
			{
				// Each item is injected before it is added, so its bindings have their
				// dependencies when the UI first sees it.
				Binder.injector.Inject( item, false );
				CurrentItems.Add( item );
			}
			CurrentCategory = category;
			ShoppingProvider.MarkNewItemsAsSeen( category.Type );
			// The new list always starts scrolled to the top.
			ScrollPosition = 0;
		}

		public void ShowCategory( ShopItemType categoryType )
		{
			// Before the first ShowCategories, Categories is null, so the model is looked up
			// directly; First throws if no model has that type.
			if( Categories == null )
			{
				var category = CategoryModels.First( model => model.Type == categoryType );
				ShowCategory( category );
			}
			else
			{
				// The indexer throws if the type is missing from the dictionary.
				ShowCategory( Categories[categoryType] );
			}
		}

		private void OnItemBought( ShopItem shopItem ) { RefreshCurrencies(); }

		private void RefreshCurrencies()
		{
			Coins = Wallet.GetAmountOf( CurrencyType.Coins );
			Bucks = Wallet.GetAmountOf( CurrencyType.FitBucks );
		}
		
		/// <summary>
		/// By default nothing is locked; subclasses override this to set a category's lock state.
		/// </summary>
		protected virtual void UpdateLock( ShopCategoryViewModel category ) { }

		protected override void OnDisable()
		{
			base.OnDisable();
			// The listener is removed on disable, to match the AddListener in OnEnable, so a
			// hidden window stops refreshing its totals.
			ItemBought.RemoveListener( OnItemBought );
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			ItemBought.AddListener( OnItemBought );
		}
	}
}

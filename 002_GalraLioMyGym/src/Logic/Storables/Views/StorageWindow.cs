/*
 * Defines the storage window and the view model bound to it. The view model fills an observable
 * list with one item per stored resource type, shows a count/capacity label and a fill bar that
 * changes colour near capacity, and toggles a selling mode. Selling an item spends one unit,
 * grants coins and reports analytics, and then reassigns Storage to itself so the bindings that
 * depend on it refresh before the list is rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Utils;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Logic.Storables.Views
{
	public class StorageWindow : View.UI.Windows.General.Window<StorageWindowViewModel>
	{
		public override WindowType Type => new View.UI.WindowTypes.Storage();

		public override LeanTweenType? TweenType => LeanTweenType.notUsed;
	}

	[Binding]
	public class StorageWindowViewModel : WindowViewModel
	{
		[Inject]
		public IStorage Storage
		{
			get { return storage; }
			// Each dependent binding is notified here, so assigning Storage, even to the same
			// instance, is how the window refreshes its labels and colour.
			set
			{
				storage = value;
				OnPropertyChanged(nameof(CapacityRatio));
				OnPropertyChanged(nameof(StorablesCount));
				OnPropertyChanged(nameof(NeedsUpgrade));
				OnPropertyChanged(nameof(SliderColor));
				OnPropertyChanged(nameof(Storage));
			}
		}

		[Inject]
		public IRewarder Rewarder { get; set; }

		[Inject] 
		public global::GalraLio.MyGym.Core.Analytics.EventRouters.UserGainedSomething UserGainedSomething { get; set; }
		
		[Binding] public float CapacityRatio => Storage.CapacityRatio;

		[Binding] public ObservableList<View.UI.Storables.Views.StorageItemViewModel> Content { get; } = new ObservableList<View.UI.Storables.Views.StorageItemViewModel>();

		[EditorAssigned]
		[SerializeField]
		private Color normalColor;
		[EditorAssigned]
		[SerializeField]
		private Color fullColor;

		[Binding]
		public Color SliderColor => NeedsUpgrade ? fullColor : normalColor;

		[Binding]
		public bool SellingMode
		{
			get { return sellingMode; }
			private set
			{
				if (sellingMode == value) return;
				sellingMode = value;
				OnPropertyChanged();
			}
		}

		[Binding]
		public string StorablesCount => $"{Storage.CountTotal}/{Storage.Capacity}";

		[Binding]
		public bool ScrollLocked
		{
			get { return scrollLocked; }
			set
			{
				if (scrollLocked == value)
				{
					return;
				}
				scrollLocked = value;
				OnPropertyChanged();
			}
		}

		[Binding]
		public bool NeedsUpgrade => Storage.CapacityRatio > 0.9f;

		/// <summary>
		/// Scrolling stays locked until the first UpdateItems call has filled the list.
		/// </summary>
		bool scrollLocked = true;

		bool sellingMode;
		private IStorage storage;

		protected override void Start()
		{
			base.Start();
			UpdateItems();
		}

		/// <summary>
		/// Brings Content in line with Storage.Storables without rebuilding it. Existing item
		/// models get new amounts, new types get a new model wired to SellResource, and models
		/// whose type is no longer stored are removed. Removal goes through a separate list because
		/// Content cannot change while it is being enumerated.
		/// </summary>
		private void UpdateItems()
		{
			foreach (var storable in Storage.Storables)
			{
				var viewModel = Content.FirstOrDefault(model => model.Resource.Type == storable.Key);
				if (viewModel != null)
				{
					viewModel.UpdateAmount(storable.Value);
				}
				else
				{
					Content.Add(new View.UI.Storables.Views.StorageItemViewModel(new Data.PlayerProfile.Resource(storable.Key, storable.Value))
					{
						Formatter = new PrefixAmountFormatter("x"),
						CallbackAction = SellResource
					});
				}
			}

			var toRemove = new List<View.UI.Storables.Views.StorageItemViewModel>();
			foreach (var viewModel in Content)
			{
				if (Storage.Storables.All(pair => pair.Key != viewModel.Resource.Type))
				{
					toRemove.Add(viewModel);
				}
			}
			foreach (var viewModel in toRemove)
			{
				Content.Remove(viewModel);
			}

			ScrollLocked = false;
		}

		[Binding]
		public void SwitchSellingMode(bool value)
		{
			SellingMode = value;
		}

		[Binding]
		public void SwitchSellingMode()
		{
			SellingMode = !SellingMode;
		}

		[Binding]
		public void Upgrade()
		{
			// No storage call is made here; the request is handed to the first BasePresenter found
			// in the scene.
			FindObjectOfType<BasePresenter>().playerProfileInteractionProvider.WarnStorageIsFull(false);
		}

		private void SellResource(Data.PlayerProfile.Resource resource)
		{
			// With the default count of 1, each sell takes one unit of the resource.
			Storage.SpendResource(resource.Type, new global::GalraLio.MyGym.Core.Analytics.SpendingInfo("Sell", Storable.Name(resource.Type)));

			var inFitbucks = CurrencyExchange.PriceInFitbucks(resource.Type).Of<Currencies.Coins>();
			// The reward is the resource's converted amount divided by its exchange rate, scaled
			// by 0.075 and truncated; for example, 200 / 0.5 × 0.075 = 30 coins.
			int coinReward = (int) (inFitbucks.Amount/inFitbucks.BucksExchangeRate*0.075f);
			Rewarder.GiveReward(new CurrencyReward(coinReward.Of<Currencies.Coins>()));
			
			UserGainedSomething.Dispatch("Coins", coinReward, new global::GalraLio.MyGym.Core.Analytics.SpendingInfo("Sell From Storage",
				resource.Type.ToString().Split('.').Last()), false);

			ForceUpdateProperties();
			UpdateItems();
		}

		private void ForceUpdateProperties()
		{
			Storage = Storage;
		}
	}
}

/*
 * Drives the offer wall reward popup's bindings. The window either passes a finished purchase
 * straight to OnTransactionComplete or calls WaitForTransactionEnd, which subscribes to the
 * injected success and failure signals so the same handler runs later. Completion fills the icon,
 * currency and resource views, starts the animation and keeps the reward ids, while failure only
 * allows closing. The kept rewards go to the rewarder when the object is destroyed, and the signal
 * listeners are removed then if they were added.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.OfferWall
{
	[Binding]
	public class OfferWallRewardWindowViewModel : WindowViewModel
	{
		InAppTransactionSuccessful inAppTransactionSuccessful;
		InAppTransactionFailed inAppTransactionFailed;
		IRewarder rewarder;
		Sprite icon;
		bool isTransactionCompleted;
		InAppSuccessfulWindowAnimationView animationView;
		bool hasCurrencies;
		/// <summary>
		/// Starts false, so background clicks do nothing until the purchase either completes or
		/// fails.
		/// </summary>
		bool canCloseWindow;

		[Inject]
		public InAppTransactionSuccessful InAppTransactionSuccessful
		{
			get { return inAppTransactionSuccessful; }
			set
			{
				if (Equals(inAppTransactionSuccessful, value)) return;
				inAppTransactionSuccessful = value;
				OnPropertyChanged("InAppTransactionSuccessful");
			}
		}

		[Inject]
		public InAppTransactionFailed InAppTransactionFailed
		{
			get { return inAppTransactionFailed; }
			set
			{
				if (Equals(inAppTransactionFailed, value)) return;
				inAppTransactionFailed = value;
				OnPropertyChanged("InAppTransactionFailed");
			}
		}

		[Inject]
		public IRewarder Rewarder
		{
			private get { return rewarder; }
			set
			{
				if (Equals(rewarder, value)) return;
				rewarder = value;
				OnPropertyChanged("Rewarder");
			}
		}

		[Binding]
		public Sprite Icon
		{
			get { return icon; }
			private set
			{
				if (Equals(icon, value)) return;
				icon = value;
				OnPropertyChanged("Icon");
			}
		}

		[Binding]
		public ItemPriceViewModel Currencies
		{
			get { return currencies; }
			private set
			{
				if (Equals(currencies, value)) return;
				currencies = value;
				OnPropertyChanged("Currencies");
			}
		}

		[Binding]
		public bool IsTransactionCompleted
		{
			get { return isTransactionCompleted; }
			private set
			{
				if (isTransactionCompleted == value) return;
				isTransactionCompleted = value;
				OnPropertyChanged("IsTransactionCompleted");
			}
		}

		[Binding]
		public InAppSuccessfulWindowAnimationView AnimationView
		{
			get { return animationView; }
			set
			{
				if (Equals(animationView, value)) return;
				animationView = value;
				OnPropertyChanged("AnimationView");
			}
		}

		[Binding]
		public ObservableList<ResourceItemViewModel> ItemViewModels
		{
			get { return itemViewModels; }
			private set
			{
				if (Equals(itemViewModels, value)) return;
				itemViewModels = value;
				OnPropertyChanged("ItemViewModels");
			}
		}

		[Binding]
		public bool HasCurrencies
		{
			get { return hasCurrencies; }
			set
			{
				if (hasCurrencies == value) return;
				hasCurrencies = value;
				OnPropertyChanged("HasCurrencies");
			}
		}

		public bool CanCloseWindow
		{
			get { return canCloseWindow; }
			private set
			{
				if (canCloseWindow == value) return;
				canCloseWindow = value;
				OnPropertyChanged("CanCloseWindow");
			}
		}

		protected override void Awake()
		{
			base.Awake();
			// Placeholder icon shown until a completed item supplies its own.
			Icon = Icons.General.AnyExercise;
			IsTransactionCompleted = false;
		}

		bool _isSubscribed;

		/// <summary>
		/// Stays null until a purchase completes, so a failed or unfinished purchase grants nothing
		/// on destroy.
		/// </summary>
		List<string> _saveRewardIds = null;

		protected override void OnDestroy()
		{
			// Each saved reward goes to the rewarder with the negation of IsClosed, before the
			// base teardown runs.
			if(_saveRewardIds != null)
			foreach (var rewardId in _saveRewardIds)
			{
				Rewarder.TryGiveDelayReward(rewardId, !IsClosed);
			}

			base.OnDestroy();

			// Only WaitForTransactionEnd adds the listeners, so removal is skipped when the window
			// was opened with a finished item.
			if (!_isSubscribed) return;
			InAppTransactionSuccessful.RemoveListener(OnTransactionComplete);
			InAppTransactionFailed.RemoveListener(OnTransactionFailed);
		}

		ItemPriceViewModel currencies = ItemPriceViewModel.Default;

		public void OnTransactionComplete(InAppItem item)
		{
			Icon = item.Icon;
			IsTransactionCompleted = true;
			CanCloseWindow = true;
			_saveRewardIds = new List<string>(item.SaveRewards());
			// With no currencies or an empty list, Currencies stays ItemPriceViewModel.Default and
			// HasCurrencies stays false.
			if (item.Currencies != null && item.Currencies.Count > 0)
			{
				Currencies = new ItemPriceViewModel(item.Currencies);
				HasCurrencies = true;
			}
			if (item.Resources != null)
			{
				// Each resource key/value pair becomes one row added to the bound list; rows from
				// earlier calls are not cleared.
				foreach (var resource in item.Resources)
				{
					ItemViewModels.Add(new ResourceItemViewModel(resource.Key, resource.Value));
				}
			}
			// AnimationView is used without a null check, so it must be bound before a purchase
			// completes.
			AnimationView.StartAnimation();
		}

		ObservableList<ResourceItemViewModel> itemViewModels = new ObservableList<ResourceItemViewModel>();

		public void WaitForTransactionEnd()
		{
			// Tells OnDestroy that these listeners must be removed.
			_isSubscribed = true;
			InAppTransactionSuccessful.AddListener(OnTransactionComplete);
			InAppTransactionFailed.AddListener(OnTransactionFailed);
		}

		void OnTransactionFailed(InAppItem inAppItem)
		{
			// A failed purchase shows no reward; it allows closing and begins the close at once.
			CanCloseWindow = true;
			ReadyToClose();
		}

		public void CloseWindow()
		{
			ReadyToClose();
		}
	}
}

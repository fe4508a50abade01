/*
 * Drives the window shown after an in-app purchase. WaitForTransactionEnd subscribes to the
 * injected success and failure signals. Success fills the icon, currency summary and resource
 * rows, stores the item's reward ids and starts the animation. Failure lets the window close at
 * once. On destroy each stored reward id goes to the rewarder, and the listeners are removed only
 * if they were added.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public sealed class InAppSuccessfulWindowViewModel : WindowViewModel
    {
        private InAppTransactionSuccessful m_inAppTransactionSuccessful;

        [Inject]
        public InAppTransactionSuccessful InAppTransactionSuccessful
        {
            get { return m_inAppTransactionSuccessful; }
            set
            {
                if (Equals(m_inAppTransactionSuccessful, value))
                    return;
                m_inAppTransactionSuccessful = value;
                OnPropertyChanged("InAppTransactionSuccessful");
            }
        }

        private InAppTransactionFailed m_inAppTransactionFailed;

        [Inject]
        public InAppTransactionFailed InAppTransactionFailed
        {
            get { return m_inAppTransactionFailed; }
            set
            {
                if (Equals(m_inAppTransactionFailed, value))
                    return;
                m_inAppTransactionFailed = value;
                OnPropertyChanged("InAppTransactionFailed");
            }
        }

        private IRewarder m_rewarder;

        [Inject]
        public IRewarder Rewarder
        {
            // The getter is private, so only this class reads the rewarder; bindings and injection
            // can only set it.
            private get { return m_rewarder; }
            set
            {
                if (Equals(m_rewarder, value))
                    return;
                m_rewarder = value;
                OnPropertyChanged("Rewarder");
            }
        }

        /// <summary>
        /// Set only by WaitForTransactionEnd; OnDestroy uses it to skip removing listeners that
        /// were never added.
        /// </summary>
        private bool _isSubscribed;
        private Sprite m_icon;

        [Binding]
        public Sprite Icon
        {
            get { return m_icon; }
            private set
            {
                if (Equals(m_icon, value))
                    return;
                m_icon = value;
                OnPropertyChanged("Icon");
            }
        }

        /// <summary>
        /// Shows the default price until a completed purchase with currencies replaces it.
        /// </summary>
        private ItemPriceViewModel m_currencies = ItemPriceViewModel.Default;

        [Binding]
        public ItemPriceViewModel Currencies
        {
            get { return m_currencies; }
            private set
            {
                if (Equals(m_currencies, value))
                    return;
                m_currencies = value;
                OnPropertyChanged("Currencies");
            }
        }

        private bool m_isTransactionCompleted;

        [Binding]
        public bool IsTransactionCompleted
        {
            get { return m_isTransactionCompleted; }
            private set
            {
                if (m_isTransactionCompleted == value)
                    return;
                m_isTransactionCompleted = value;
                OnPropertyChanged("IsTransactionCompleted");
            }
        }

        private InAppSuccessfulWindowAnimationView m_animationView;

        [Binding]
        public InAppSuccessfulWindowAnimationView AnimationView
        {
            get { return m_animationView; }
            set
            {
                if (Equals(m_animationView, value))
                    return;
                m_animationView = value;
                OnPropertyChanged("AnimationView");
            }
        }

        /// <summary>
        /// Starts empty and fills only in OnTransactionComplete, one row per resource.
        /// </summary>
        private ObservableList<ResourceItemViewModel> m_items = new ObservableList<ResourceItemViewModel>();

        [Binding]
        public ObservableList<ResourceItemViewModel> ItemViewModels
        {
            get { return m_items; }
            private set
            {
                if (Equals(m_items, value))
                    return;
                m_items = value;
                OnPropertyChanged("ItemViewModels");
            }
        }

        private bool m_hasCurrencies;

        [Binding]
        public bool HasCurrencies
        {
            get { return m_hasCurrencies; }
            set
            {
                if (m_hasCurrencies == value)
                    return;
                m_hasCurrencies = value;
                OnPropertyChanged("HasCurrencies");
            }
        }

        private bool m_canCloseWindow;

        public bool CanCloseWindow
        {
            get { return m_canCloseWindow; }
            private set
            {
                if (m_canCloseWindow == value)
                    return;
                m_canCloseWindow = value;
                OnPropertyChanged("CanCloseWindow");
            }
        }

        /// <summary>
        /// Before any purchase result arrives, the window shows the generic exercise icon and an
        /// incomplete state.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Icon = Icons.General.AnyExercise;
            IsTransactionCompleted = false;
        }

        protected override void OnDestroy()
        {
            // The list is null unless a purchase completed, so a failed or abandoned purchase
            // delivers no rewards here.
            if (_saveRewardIds != null)
            {
                foreach (string id in _saveRewardIds)
                {
                    // The second argument is true when the window had not been closed by the time
                    // it was destroyed.
                    Rewarder.TryGiveDelayReward(id, !IsClosed);
                }
            }

            base.OnDestroy();

            // Only listeners added in WaitForTransactionEnd are removed.
            if (!_isSubscribed)
                return;

            InAppTransactionSuccessful.RemoveListener(OnTransactionComplete);
            InAppTransactionFailed.RemoveListener(OnTransactionFailed);
        }

        /// <summary>
        /// Filled by OnTransactionComplete and read only in OnDestroy.
        /// </summary>
        private List<string> _saveRewardIds;
        
        public void OnTransactionComplete(InAppItem item)
        {
            Icon = item.Icon;
            IsTransactionCompleted = true;
            CanCloseWindow = true;

            // The ids are copied into a list of their own, which OnDestroy then walks.
            _saveRewardIds = new List<string>(item.SaveRewards());

            // The list-based ItemPriceViewModel constructor reads the first currency, so an empty
            // list would throw; this check keeps the default price in that case.
            if (item.Currencies != null && item.Currencies.Count > 0)
            {
                Currencies = new ItemPriceViewModel(item.Currencies);
                HasCurrencies = true;
            }

            // Rows are appended to the existing list; nothing clears it first.
            if (item.Resources != null)
            {
                foreach (var keyValuePair in item.Resources)
                {
                    ItemViewModels.Add(new ResourceItemViewModel(keyValuePair.Key, keyValuePair.Value));
                }
            }


            // AnimationView must be bound by now, or this call fails after the state above is
            // already set.
            AnimationView.StartAnimation();
        }

        public void WaitForTransactionEnd()
        {
            // The flag is set before the listeners are added, so OnDestroy removes them even if an
            // add is interrupted.
            _isSubscribed = true;
            InAppTransactionSuccessful.AddListener(OnTransactionComplete);
            InAppTransactionFailed.AddListener(OnTransactionFailed);
        }

        /// <summary>
        /// Failure skips icons, rewards and animation and asks the window to close straight away.
        /// </summary>
        private void OnTransactionFailed(InAppItem inAppItem)
        {
            CanCloseWindow = true;
            ReadyToClose();
        }

        /// <summary>
        /// Closes without checking CanCloseWindow.
        /// </summary>
        public void CloseWindow()
        {
            ReadyToClose();
        }
    }
}

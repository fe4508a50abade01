/*
 * A bindable view-model for one news item. FromEntry builds it from a NewsEntry: it picks the
 * message for the current language, falls back to English, and takes the currency rewards, picture
 * and acquired flag. GetReward marks the entry as acquired if it is not already. It then grants
 * each currency reward through the rewarder and reports each one to the callback. Every bound
 * setter raises PropertyChanged only when the value really changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Network.Messages;
using UnityEngine;
using UnityWeld.Binding;
using Object = System.Object;

namespace GalraLio.MyGym.View.UI.Windows.News
{
    [Binding]
    public class NewsViewModel : INotifyPropertyChanged
    {
        private string message;

        [Binding]
        public string Message
        {
            get => message;
            set
            {
                if (string.Equals(message, value, StringComparison.Ordinal))
                {
                    return;
                }

                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        [Binding]
        public bool HasCurrencyReward => entry.CurrenciesReward.Any();

        /// <summary>
        /// FromEntry does not fill this list; it starts empty.
        /// </summary>
        private ObservableList<IconWithAmountViewModel> currencies = new ObservableList<IconWithAmountViewModel>();

        [Binding]
        public ObservableList<IconWithAmountViewModel> Currencies
        {
            get => currencies;
            set
            {
                if (Equals(currencies, value))
                    return;
                currencies = value;
                OnPropertyChanged(nameof(Currencies));
            }
        }

        /// <summary>
        /// Backing field for IsAcquired.
        /// </summary>
        private bool changeTextColor = false;

        [Binding]
        public bool IsAcquired
        {
            get => changeTextColor;
            set
            {
                if (changeTextColor == value)
                {
                    return;
                }

                changeTextColor = value;
                OnPropertyChanged(nameof(IsAcquired));
            }
        }

        private Sprite newsImage;

        [Binding]
        public Sprite NewsImage
        {
            get => newsImage;
            set
            {
                if (Equals(newsImage, value))
                {
                    return;
                }

                newsImage = value;
                OnPropertyChanged(nameof(NewsImage));
            }
        }

        private ItemPriceViewModel _currenciesRewards;

        [Binding]
        public ItemPriceViewModel CurrenciesRewards
        {
            get => _currenciesRewards;
            set
            {
                if (Equals(_currenciesRewards, value))
                {
                    return;
                }

                _currenciesRewards = value;
                OnPropertyChanged(nameof(CurrenciesRewards));
            }
        }

        private IRewarder rewarder;

        /// <summary>
        /// Private and set only by FromEntry, yet it still raises PropertyChanged under the name
        /// "Rewarder".
        /// </summary>
        private IRewarder Rewarder
        {
            get => rewarder;
            set
            {
                if (Equals(rewarder, value))
                {
                    return;
                }

                rewarder = value;
                OnPropertyChanged(nameof(Rewarder));
            }
        }

        private NewsEntry entry;

        /// <summary>
        /// Called once for each currency reward, after the rewarder has granted it.
        /// </summary>
        private Action<CurrencyReward> collectingCalback;

        [Binding]
        public void GetReward()
        {
            // Marks the entry first, so the bound IsAcquired flag turns true before any reward is
            // granted.
            if (!IsAcquired)
                MarkAsAcquired();
            if (HasCurrencyReward)
                foreach (var entryCurrenciesReward in entry.CurrenciesReward)
                {
                    // Builds a new CurrencyReward object for each reward item in the entry.
                    var reward = new CurrencyReward(entryCurrenciesReward);
                    Rewarder.GiveReward(reward);
                    collectingCalback?.Invoke(reward);
                }
        }

        public static NewsViewModel FromEntry(NewsEntry news, IRewarder rewarder, Action<CurrencyReward> collectingCallback)
        {
            // The lookup runs in order: current language id, then "English", then null. For
            // example, with languageId "German" and only an English item, the English text is
            // used.
            var message = news.Message
                                  .Find(x => x.Language == Data.Loc.instance.currentLanguageInfo.languageId)
                                  ?.Message
                          ?? news.Message.Find(x => x.Language == "English")
                                 ?.Message;

            return new NewsViewModel
            {
                Message = message,
                CurrenciesRewards = !news.CurrenciesReward.Any()
                    ? ItemPriceViewModel.Default
                    : new ItemPriceViewModel(news.CurrenciesReward),
                NewsImage = news.Picture,
                IsAcquired = news.IsAcquired,
                entry = news,
                Rewarder = rewarder,
                collectingCalback = collectingCallback
            };
        }

        private void MarkAsAcquired()
        {
            // Updates the stored entry before the bound flag, so the data and the UI agree after
            // the call.
            entry.MarkAsAcquired();
            IsAcquired = true;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the handler to a local first, so a subscriber that leaves between the null
            // check and the call does not cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

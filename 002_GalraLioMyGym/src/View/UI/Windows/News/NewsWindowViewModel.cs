/*
 * Holds the news list and selection for the news window. Its data comes either from UpdateNews,
 * called with a list from the window options, or from Load in Start, which calls the injected
 * provider synchronously. UpdateNews fills in missing pictures with the default icon and wraps
 * each entry in a NewsViewModel whose reward callback dispatches UserGainedSomething. It then
 * selects the first item and resets the toggle group. On disable it clears the selection flag,
 * dispatches NewsUpdated and marks that a reload is needed.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using strange.extensions.context.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.CrossPromotion;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Providers;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.News
{
    [Binding]
    public class NewsWindowViewModel : WindowViewModel
    {
        private bool isLoading = false;

        [Binding]
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                if (isLoading == value)
                {
                    return;
                }

                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        private float scrollPosition;

        [Binding]
        public float ScrollPosition
        {
            get => scrollPosition;
            set
            {
                if (scrollPosition == value)
                {
                    return;
                }

                scrollPosition = value;
                OnPropertyChanged(nameof(ScrollPosition));
            }
        }

        [Inject] public INewsProvider NewsProvider { get; set; }

        [Inject] public NewsUpdated NewsUpdated { get; set; }

        [Inject] public IRewarder Rewarder { get; set; }
        
        [Inject] public UserGainedSomething UserGainedSomething { get; set; }

        /// <summary>
        /// Used for any news entry that has no picture of its own.
        /// </summary>
        [SerializeField]
        private Sprite defaultIcon;

        private ObservableList<NewsViewModel> allNews = new ObservableList<NewsViewModel>();

        [Binding]
        public ObservableList<NewsViewModel> AllNews
        {
            get => allNews;
            set
            {
                if (Equals(allNews, value))
                {
                    return;
                }

                allNews = value;
                OnPropertyChanged(nameof(AllNews));
            }
        }

        private bool newsChosen;

        [Binding]
        public bool NewsChosen
        {
            get => newsChosen;
            set
            {
                if (newsChosen == value)
                {
                    return;
                }

                newsChosen = value;
                OnPropertyChanged(nameof(NewsChosen));
            }
        }

        NewsViewModel currentNews;

        [Binding]
        public NewsViewModel CurrentNews
        {
            get => currentNews;
            set
            {
                if (Equals(currentNews, value))
                {
                    return;
                }

                currentNews = value;
                OnPropertyChanged(nameof(CurrentNews));
            }
        }

        private int toggleGroupIdx = 0;

        [Binding]
        public int ToggleGroupIndex
        {
            get => toggleGroupIdx;
            set
            {
                if (toggleGroupIdx == value)
                {
                    return;
                }

                toggleGroupIdx = value;
                OnPropertyChanged(nameof(ToggleGroupIndex));
            }
        }

        private bool errorHappened;

        [Binding]
        public bool ErrorHappened
        {
            get => errorHappened;
            set
            {
                if (errorHappened == value)
                {
                    return;
                }

                errorHappened = value;
                OnPropertyChanged(nameof(ErrorHappened));
            }
        }

        /// <summary>
        /// Starts true so Start loads from the provider, unless UpdateNews already ran, as it does
        /// when the window passes a list in its options.
        /// </summary>
        private bool _needUpdate = true;

        public void UpdateNews(List<NewsEntry> data)
        {
            // Clears IsLoading here, so any call to UpdateNews ends a Load in progress.
            IsLoading = false;
            _needUpdate = false;

            if (data == null)
                ErrorHappened = true;
            else
            {
                ErrorHappened = false;

                // Replaces the icon on the NewsEntry objects themselves, so the change stays on
                // the caller's data.
                data.Where(x => x.Picture == null)
                    .ToList()
                    .ForEach(x => x.OverrideIcon(defaultIcon));


                // Null entries are skipped, and each item that remains gets the same Rewarder.
                AllNews = new ObservableList<NewsViewModel>(data.Where(entry => entry != null)
                    .Select(x => NewsViewModel.FromEntry(x, Rewarder, reward =>
                        {
                            // Each collected currency reward is dispatched as a gain, using its
                            // currency type name, amount and fixed "Mailbox Reward"/"Currency"
                            // spending info.
                            UserGainedSomething.Dispatch(reward.CurrencyType.ToString(), reward.Amount,
                                new SpendingInfo("Mailbox Reward", "Currency"), false);
                        }
                    )));
                // FirstOrDefault gives null for an empty list, and NewsChosen then becomes false.
                CurrentNews = AllNews.FirstOrDefault();
                NewsChosen = AllNews != null && AllNews.Any();
                // The toggle group is reset to index 1 because the index is one-based, matching
                // LoadNewsContent.
                GetComponentInChildren<ToggleGroupWithEvents>()?.ReInitialize(1);
            }
        }

        [Binding]
        public void LoadNewsContent()
        {
            // Maps the one-based toggle index to the list: ToggleGroupIndex 1 gives AllNews[0], 3
            // gives AllNews[2].
            CurrentNews = AllNews[ToggleGroupIndex - 1];
        }

        private void Load()
        {
            // Stops a second call while one is in progress.
            if (IsLoading)
                return;

            IsLoading = true;

            // A synchronous call; a null result reaches UpdateNews and sets ErrorHappened.
            var list = NewsProvider.GetNews();

            UpdateNews(list);
        }

        protected override void Start()
        {
            if (_needUpdate)
            {
                Load();
            }

            base.Start();
        }

        protected override void OnDisable()
        {
            NewsChosen = false;
            // Listeners are told the news was updated every time the window is disabled, whether
            // or not a reward was collected.
            NewsUpdated.Dispatch();
            _needUpdate = true;
            base.OnDisable();
        }
    }
}

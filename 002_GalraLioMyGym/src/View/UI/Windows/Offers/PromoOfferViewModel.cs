/*
 * Shows an advertising promo for a special offer and reports when it is finished. Init sends
 * analytics through the base class and stores the offer and a closing callback. Start asks
 * LogicAdvertisements to show the promo for the offer's placement. When that task ends, Close
 * marks the view model closed and raises OfferViewed. TryDestroying refuses to destroy the object
 * until then.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityEngine.Assertions;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    [UnityWeld.Binding.Binding]
    public class PromoOfferViewModel : OfferViewModelWithAnalytics, INotifyPropertyChanged
    {
        [Inject]
        public LogicAdvertisements LogicAdvertisements
        {
            get { return logicAdvertisements; }
            set
            {
                if (Equals(logicAdvertisements, value))
                {
                    return;
                }

                logicAdvertisements = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        public IDateTime DateTime
        {
            get { return dateTime; }
            set
            {
                if (Equals(dateTime, value))
                {
                    return;
                }

                dateTime = value;
                OnPropertyChanged();
            }
        }

        private SpecialOffer Offer
        {
            get { return offer; }
            set
            {
                if (Equals(offer, value))
                {
                    return;
                }

                offer = value;
                OnPropertyChanged();
            }
        }

        public sealed override string ViewId => viewId;

        [UsedImplicitly]
        [SerializeField, EditorAssigned]
        protected string viewId;

        private LogicAdvertisements logicAdvertisements;

        private IDateTime dateTime;

        /// <summary>
        /// A default offer lets Offer be read before Init assigns one.
        /// </summary>
        private SpecialOffer offer = new SpecialOffer(new SpecialOfferInfo(), SpecialOfferState.Waiting);

        /// <summary>
        /// Returns false while the promo is still showing, so callers must retry after OfferViewed.
        /// Only a closed view model destroys its object.
        /// </summary>
        public sealed override bool TryDestroying()
        {
            if (!IsClosed)
            {
                return false;
            }

            Destroy(this?.gameObject);
            return true;
        }

        /// <summary>
        /// Sends the base analytics, then forwards the offer, cast to SpecialOffer, to the overload
        /// below.
        /// </summary>
        public sealed override void Init(IOffer next, Action sendOffersWindowClosed)
        {
            base.Init(next, sendOffersWindowClosed);
            Init(next as SpecialOffer, sendOffersWindowClosed);
        }

        public void Init(SpecialOffer specialOffer, Action sendOffersWindowClosed)
        {
            Offer = specialOffer;

            ClosingAction = sendOffersWindowClosed;
        }

        private Action closingAction;

        public Action ClosingAction
        {
            get { return closingAction; }
            set
            {
                if (Equals(closingAction, value))
                {
                    return;
                }

                closingAction = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The empty default handler lets Close invoke the event without a null check.
        /// </summary>
        public sealed override event Action OfferViewed = () => { };

        /// <summary>
        /// The task outcome is not inspected. A continuation with default options runs whether the
        /// promo completed, faulted or was cancelled, so the view model always closes.
        /// </summary>
        private void Close(Task showPromoTask)
        {
            Debug.Log("Promo has been shown. Closing vm.");
            IsClosed = true;
            OfferViewed();
        }

        private bool isClosed;

        public bool IsClosed
        {
            [UsedImplicitly]
            get { return isClosed; }
            set
            {
                if (isClosed == value)
                {
                    return;
                }

                isClosed = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The continuation is scheduled on the current synchronization context, so Close runs back
        /// on the thread that called Start.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            var placement = Offer.Info.Placement;
            Debug.Log("Showing unity promo with placement: " + placement);
            LogicAdvertisements.ShowPromoAsync(placement)
                .ContinueWith(Close, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Owns the player's special offers and persists them. On load, or when loading is skipped,
 * RefreshOffers merges saved offers with balance data, injects and filters them, hooks their
 * events and starts them. When an offer asks to activate, at most one offer per type may be
 * active: the others of that type are suspended and the type is queued for FetchPendingOffers to
 * hand out once. When an offer completes, suspended offers of its type are unsuspended.
 */
using strange.extensions.injector.api;
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Offers;
using UnityEngine;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.SpecialOffers
{
    public class SpecialOffersProvider : LogicComponent, IPersistent<SpecialOffersSaveModel>, IOffersProvider
    {
        [Inject]
        public DataTables DataTables { get; set; }

        /// <summary>
        /// Replaced wholesale by Deserialize and by the filter in RefreshOffers, so it is not
        /// readonly.
        /// </summary>
        private List<SpecialOffer> offers = new List<SpecialOffer>();

        /// <summary>
        /// Types approved since the last fetch; the same type can appear more than once if a second
        /// offer of that type is approved before the next fetch.
        /// </summary>
        private readonly List<OfferType> pendingOffers = new List<OfferType>();

        public bool AnyAvailable => offers.Any(offer => offer.IsActive);

        /// <summary>
        /// Matches on the shop item's in-app id, skipping offers without a shop item, and returns
        /// null when nothing matches; with activated set, a still-Waiting match is hooked and
        /// started.
        /// </summary>
        public IOffer GetOfferByInApp(string id, bool activated = false)
        {
            var offer = offers.FirstOrDefault(item => item.ShopItem != null && item.ShopItem.InAppId.Equals(id));
            if (activated && offer != null && offer.State == SpecialOfferState.Waiting)
            {
                offer.ActivationRequested += OnOfferActivationRequested;
                offer.OfferComplete += OnOfferComplete;
                offer.Start();
            }
            return offer;
        }

        /// <summary>
        /// Flattens the shop items of every offer and drops the null ones.
        /// </summary>
        public List<OfferShopItem> ShopItems => offers
            .SelectMany(offer => offer.ShopItems)
            .NotNullOnly()
            .ToList();

        /// <summary>
        /// Offers flagged PendingIAP; the Waiting ones are hooked and started first. The returned
        /// sequence is lazy, so it is filtered again each time it is enumerated.
        /// </summary>
        public IEnumerable<SpecialOffer> GetPendingOffers()
        {
            var spOffers = offers.Where(item => item.PendingIAP);
            foreach (var offer in spOffers)
            {
                if (offer.State == SpecialOfferState.Waiting)
                {
                    offer.ActivationRequested += OnOfferActivationRequested;
                    offer.OfferComplete += OnOfferComplete;
                    offer.Start();
                }
            }
            return spOffers;
        }

        /// <summary>
        /// Copies and then clears, so each queued type is returned by one fetch only.
        /// </summary>
        public List<OfferType> FetchPendingOffers()
        {
            var result = pendingOffers.ToList();
            pendingOffers.Clear();
            return result;
        }

        /// <summary>
        /// Active offers whose info type is among the given types; with no types passed, the result
        /// is empty.
        /// </summary>
        public List<IOffer> GetAvailableOffersByType(params OfferType[] types)
        {
            return offers.Where(offer => offer.IsActive && types.Contains(offer.Info.Type))
                .Cast<IOffer>().ToList();
        }

        private void RefreshOffers()
        {
            var offersFromDataTable = DataTables.specialOffers;

            // Matches by Id: a balance entry not yet known becomes a new Waiting offer, and a
            // known one has its info updated in place.
            foreach (var balance in offersFromDataTable)
            {
                var item = offers.FirstOrDefault(specialOffer => specialOffer.Id == balance.Id);

                if (item == null)
                {
                    offers.Add(new SpecialOffer(balance, SpecialOfferState.Waiting));
                }
                else
                {
                    item.UpdateInfo(balance);
                }
            }

            // Injection comes before Start, which prepares triggers with the injected Binder.
            offers.ForEach(offer => Binder.injector.Inject(offer, false));

            // Keeps offers that fit the app version, that have shop items (cross-promo offers
            // excepted), and that are either active or still listed in balance data. For example,
            // a saved Waiting offer that has been removed from balance data is dropped, while an
            // active one is kept.
            offers = offers.Where(offer => offer.IsAvailableForThisBuild)
                .Where(offer => offer.ShopItems.Any() || offer.Type == OfferType.CrossPromo)
                .Where(offer => offer.IsActive ||
                                offersFromDataTable.Any(info => info.Id == offer.Id)).ToList();

            foreach (var offer in offers)
            {
                offer.ActivationRequested += OnOfferActivationRequested;
                offer.OfferComplete += OnOfferComplete;
            }

            // All handlers are attached before any offer starts, so an offer whose condition check
            // fires at once is approved during Start, and earlier offers in the list claim their
            // type first.
            offers.ForEach(offer => offer.Start());
        }

        /// <summary>
        /// Only unsuspends offers of the completed offer's type; the pending queue is left
        /// untouched.
        /// </summary>
        private void OnOfferComplete(SpecialOfferBase specialOffer)
        {
            foreach (var offer in offers.Where(o => o.Type == specialOffer.Type && o.IsSuspended))
            {
                offer.Unsuspend();
            }
        }

        /// <summary>
        /// Rejected while another offer of the same type is active; otherwise the type is queued,
        /// the other offers of that type are suspended and the requester is activated. For example,
        /// with two offers of one type whose conditions both hold, the first request is approved
        /// and the second returns early.
        /// </summary>
        private void OnOfferActivationRequested(SpecialOfferBase offer)
        {
            if (offers.Any(o => o.IsActive && o.Type == offer.Type))
            {
                return;
            }
            pendingOffers.Add(offer.Type);

            foreach (var o in offers.Where(o => o.Type == offer.Type && o != offer))
            {
                o.Suspend();
            }

            offer.ApproveActivation();
        }

        /// <summary>
        /// Detaches this provider's handlers and resets the triggers of each offer.
        /// </summary>
        protected override void CleanUp()
        {
            foreach (var offer in offers)
            {
                offer.ActivationRequested -= OnOfferActivationRequested;
                offer.OfferComplete -= OnOfferComplete;
                offer.Dispose();
            }
        }

        #region IPersistent

        Serialization.Priority IPersistent.LoadPriority => Serialization.Priority.Low;

        void IPersistent.OnPreLoad() { }

        void IPersistent.OnLoaded(bool success) { }

        /// <summary>
        /// Refresh runs after a load and also when loading is skipped, so a first launch still
        /// builds offers from balance data.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
            RefreshOffers();
        }

        void IPersistent.OnLoadSkipped()
        {
            RefreshOffers();
        }

        void IPersistent.InitDefaultData() { }

        SpecialOffersSaveModel IPersistent<SpecialOffersSaveModel>.Serialize()
        {
            return new SpecialOffersSaveModel
            {
                Offers = offers.Select(offer => offer.Save()).ToList()
            };
        }

        bool IPersistent<SpecialOffersSaveModel>.Deserialize(SpecialOffersSaveModel obj)
        {
            // Restored offers keep their saved state and pending flag; they are neither injected
            // nor started until RefreshOffers runs.
            offers = obj.Offers.Select(data => new SpecialOffer(data.OfferInfo, data.State, data.PendingIAP)).ToList();
            return true;
        }

        #endregion
    }
}

/*
 * Shows queued special offers one at a time inside the offers window. ShowOffers fills the queue
 * from the provider. TryShowNextOffer takes the first offer and picks a prefab for it. The choice
 * is: the generic prefab when there is no view id, else a downloaded asset bundle when a storage
 * entry matches the id, else a matching custom prefab, else the generic one. It adds that prefab
 * as a child and waits for the offer's OfferViewed event, which leads to CloseOffer and the next
 * offer. When the queue is empty it dispatches the hide request and the closed signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.Networking;
using UnityWeld.Binding;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    [Binding]
    public class SpecialOffersViewModel : WindowViewModel
    {
        private IOffersProvider spetialOffers;

        [Inject]
        public IOffersProvider SpecialOffers
        {
            get => spetialOffers;
            set
            {
                if (object.Equals(spetialOffers, value))
                {
                    return;
                }

                spetialOffers = value;
                OnPropertyChanged(nameof(SpecialOffers));
            }
        }

        private WindowHideRequest windowHideRequest;

        [Inject]
        public WindowHideRequest WindowHideRequest
        {
            get => windowHideRequest;
            set
            {
                if (object.Equals(windowHideRequest, value))
                {
                    return;
                }

                windowHideRequest = value;
                OnPropertyChanged(nameof(WindowHideRequest));
            }
        }


        private OffersWindowClosed offersWindowClosed;

        [Inject]
        public OffersWindowClosed OffersWindowClosed
        {
            get => offersWindowClosed;
            set
            {
                if (object.Equals(offersWindowClosed, value))
                {
                    return;
                }

                offersWindowClosed = value;
                OnPropertyChanged(nameof(OffersWindowClosed));
            }
        }

        /// <summary>
        /// Replaced by each ShowOffers call; each offer is removed from the front before its prefab
        /// is chosen.
        /// </summary>
        private List<IOffer> offersQueue = new List<IOffer>();
        private bool isWaitingForDownloadToComplete;

        [SerializeField] [EditorAssigned] protected OfferViewModel genericOfferPrefab;

        /// <summary>
        /// Prefabs matched by ViewId; only those whose component implements IOfferViewModel can be
        /// chosen.
        /// </summary>
        [EditorAssigned] [SerializeField] protected List<strange.extensions.mediation.impl.View> customOfferPrefabs;

        [Binding]
        public bool IsWaitingForDownloadToComplete
        {
            get => isWaitingForDownloadToComplete;
            set
            {
                if (isWaitingForDownloadToComplete.Equals(value))
                    return;
                isWaitingForDownloadToComplete = value;
                OnPropertyChanged(nameof(IsWaitingForDownloadToComplete));
            }
        }


        private IOfferViewModel currentOffer;

        public void ShowOffers(OfferType[] offers)
        {
            offersQueue = SpecialOffers.GetAvailableOffersByType(offers);
            TryShowNextOffer();
        }

        private void CloseOffer()
        {
            if (currentOffer != null)
                if (currentOffer.TryDestroying())
                    currentOffer.OfferViewed -= CloseOffer;

            TryShowNextOffer();
        }

        /// <summary>
        /// Async void, so callers go on at once; by the time the await finishes the window may be
        /// closed or destroyed, which is checked below.
        /// </summary>
        private async void TryShowNextOffer()
        {
            if (!offersQueue.Any())
            {
                WindowHideRequest.Dispatch();
                SendOffersWindowClosed();
                return;
            }

            var offer = offersQueue[0];
            // Removed before the await, so an offer whose prefab fails is dropped rather than
            // retried.
            offersQueue.RemoveAt(0);
            IsWaitingForDownloadToComplete = true;
            GameObject prefabToInstantiate;

            try
            {
                // A null result, such as an asset that is not a GameObject, falls back to the
                // generic prefab.
                prefabToInstantiate = await ChooseViewModelFor(offer) ?? genericOfferPrefab.gameObject;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // After a failure the error is logged and the next queued offer is tried.
                TryShowNextOffer();
                return;
            }
            finally
            {
                IsWaitingForDownloadToComplete = false;
            }

            // The !this test uses Unity's destroyed-object check, so nothing is added to a closed
            // or destroyed window.
            if (IsClosed || !this)
                return;
            currentOffer = Instantiate(prefabToInstantiate, transform, false).GetComponent<IOfferViewModel>();
            // The offer gets SendOffersWindowClosed as a callback, so it can signal the close
            // itself.
            currentOffer.Init(offer, SendOffersWindowClosed);
            currentOffer.OfferViewed += CloseOffer;
        }

        private async Task<GameObject> ChooseViewModelFor(IOffer offer)
        {
            if (offer.ViewId == null)
                return genericOfferPrefab.gameObject;

            // Looks in the data tables for a remote storage entry whose OfferId equals the offer's
            // ViewId.
            var offerStorage =
                DataTables.instance.specialOffersStorage.FirstOrDefault(storage => storage.OfferId == offer.ViewId);

            if (offerStorage != null)
                return await ChooseViewModelFromFirebaseStorage(offerStorage);

            // Keeps only prefabs whose component implements IOfferViewModel, then matches on
            // ViewId; if none match it uses the generic prefab.
            return (customOfferPrefabs.OfType<IOfferViewModel>().FirstOrDefault(model => model.ViewId == offer.ViewId) as MonoBehaviour)
                ?.gameObject ?? genericOfferPrefab.gameObject;
        }

        private async Task<GameObject> ChooseViewModelFromFirebaseStorage(FirebaseSpecialOfferStorage offerStorage)
        {
            // The version argument lets Unity's asset bundle cache reuse a download of the same
            // version; a CRC of 0 turns off the CRC check.
            UnityWebRequest uwr =
                UnityWebRequestAssetBundle.GetAssetBundle(offerStorage.FirebaseStorageLink, offerStorage.OfferVersion, 0);
            await uwr.SendWebRequest();

            Debug.Log("[Special Offer Remote]: Downloaded asset bundle");


            var bundle = DownloadHandlerAssetBundle.GetContent(uwr);
            var request = bundle.LoadAssetAsync<Object>(offerStorage.WindowName);

            await request;
            Debug.Log($"[Special Offer Remote]: Loaded window, returning asset {offerStorage.WindowName}");
            // Unload(false) frees the bundle but keeps the asset already loaded, so the returned
            // object stays usable.
            bundle.Unload(false);
            // Returns null if the named asset is not a GameObject; the caller then uses the
            // generic prefab.
            return request.asset as GameObject;
        }

        private void SendOffersWindowClosed()
        {
            OffersWindowClosed.Dispatch();
        }
    }
}

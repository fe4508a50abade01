/*
 * Keeps the social networks supplied by the provider and is the lookup point for them.
 * InitializeAsync must run first: until then the list is empty and every lookup finds nothing.
 * Lookups by class or by type return the first match, and GetAll can limit the result to fully
 * synced networks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Social.Networks;
using UnityEngine;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Core.Social
{
    public class SocialManager : ISocialManager
    {
        private List<SocialNetwork> networks = new List<SocialNetwork>();

        [Inject]
        public ISocialNetworksProvider SocialNetworksProvider { get; set; }

        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject]
        public IServerApi ServerApi { get; set; }

        public async Task InitializeAsync()
        {
            // A call made after initialization has completed returns at once.
            if (IsInitialized) return;

            networks = SocialNetworksProvider.Networks.ToList();

            foreach (var n in networks)
            {
                Debug.Log($"Social Manager ({SocialNetworksProvider}) provided {n.Type} network");
                // Each network receives its injected services before its own initialization.
                // Initializations run one after another, in provider order.
                Binder.injector.Inject(n);
                await n.InitializeAsync();
            }

            IsInitialized = true;
        }

        public bool IsInitialized { get; private set; }

        [CanBeNull]
        public SocialNetwork Get<T>() where T : SocialNetwork
        {
            return networks.FirstOrDefault(network => network is T);
        }

        public List<SocialNetwork> GetAll(Predicate<SocialNetwork> rule, bool onlyLoggedIn = true)
        {
            // With onlyLoggedIn true, the default, a network must be LoggedInAndSynced; LoggedIn
            // alone does not count.
            return networks
                .Where(network => !onlyLoggedIn || network.State == SocialNetworkState.LoggedInAndSynced)
                .Where(network => rule(network))
                .ToList();
        }

        public List<SocialNetwork> GetAll()
        {
            // Returns a copy, so callers that change the list do not affect the manager's own
            // list.
            return networks.ToList();
        }

        public void SignOutEveryWhere()
        {
            foreach (SocialNetwork s in networks)
            {
                s.SignOut();
            }
        }

        [CanBeNull]
        public SocialNetwork Get(SocialNetworkType type)
        {
            return networks.FirstOrDefault(network => network.Type == type);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Social.Networks;

namespace GalraLio.MyGym.Core.Social
{
    /// <summary>
    /// The social networks the platform offers, found by type or class.
    /// </summary>
    public interface ISocialManager
    {
        bool IsInitialized { get; }

        Task InitializeAsync();

        [CanBeNull]
        SocialNetwork Get<T>() where T : SocialNetwork;

        [CanBeNull]
        SocialNetwork Get(SocialNetworkType type);

        /// <summary>
        /// The networks matching the rule; with onlyLoggedIn only those logged in and synced.
        /// </summary>
        List<SocialNetwork> GetAll(Predicate<SocialNetwork> rule, bool onlyLoggedIn = true);

        List<SocialNetwork> GetAll();

        void SignOutEveryWhere();
    }
}

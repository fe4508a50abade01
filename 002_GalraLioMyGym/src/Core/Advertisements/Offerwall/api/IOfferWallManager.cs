/*
 * Gives higher-level offer wall control through Prepare, showing by placement, availability
 * listeners, a reward handler, a balance refresh interval, a guard function and disposal of the
 * extension.
 */
using System;

namespace GalraLio.MyGym.Core.Advertisements.Offerwall.api
{
    public interface IOfferWallManager
    {
        void Prepare();
        void Show(string placement);
        void AddListener(string placement, Action<bool> availableHandler);
        void RemoveListener(string placement, Action<bool> availableHandler);
        void RewardModifierProvider(Action<string, int> handler);
        float TimeForUpdateBalance { set; }

        Func<bool> UpdateGuard { set; }

        void DisposeExtension();
    }
}

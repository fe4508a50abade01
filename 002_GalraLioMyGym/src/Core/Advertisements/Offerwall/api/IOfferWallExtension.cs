/*
 * Describes a per-placement offer wall backend that shows and activates placements, adds or
 * removes availability handlers, takes a reward handler, refreshes the balance and can be
 * disposed.
 */
using System;

namespace GalraLio.MyGym.Core.Advertisements.Offerwall.api
{
    public interface IOfferWallExtension : IDisposable
    {
        void Show(string placement);
        void ActivatePlacement(string placement);
        void AddAvailableTrigger(string placement, Action<bool> availableHandler);
        void RemoveAvailableTrigger(string placement, Action<bool> availableHandler);
        void RewardHandler(Action<string, int> handler);
        void UpdateBalance();
    }
}

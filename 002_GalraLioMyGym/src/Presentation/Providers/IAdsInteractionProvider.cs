using System;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// The advertisements presenter as other presenters see it: rewarded video availability,
    /// showing it and confirming its reward.
    /// </summary>
    public interface IAdsInteractionProvider
    {
        bool IsRewardedVideoAvailable(string placement);
        bool ShowRewardedVideo(Action<bool, Cost> callback, string placement);
        bool ShowRewardedVideo(Action<bool> callback, string placement);
        void RequestRewardedVideo();
        void ConfirmAdReward(Cost reward);
    }
}

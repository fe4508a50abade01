using System;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Rewards
{
    /// <summary>
    /// Shows rewards: flying particles, a popup, an explosion at a point.
    /// </summary>
    public interface IVisualRewarder
    {
        void GiveRewardWithParticles(RewardOptions options, Action<RewardOptions> onCompleted);
        void ShowRewardsPopup(Vector3 position, params Reward[] rewards);
        void ShowParticlesExplosion(Reward reward, Vector3 position);
    }
}

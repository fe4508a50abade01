/*
 * Forwards each reward visual request to the VisualRewarderView found in the scene. Init is marked
 * PostConstruct and must find that view before any other method is called, since every method
 * calls straight through to it.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Rewards
{
    public class VisualRewarder: IVisualRewarder
    {
        private VisualRewarderView              view;
        
        [PostConstruct]
        public void Init()
        {
            view                                = GameObject.FindObjectOfType<VisualRewarderView>();
        }

        public void GiveRewardWithParticles(RewardOptions options, Action<RewardOptions> OnCompleted)
        {
            view.GiveRewardWithParticles(options, OnCompleted);
        }
        public void ShowRewardsPopup(Vector3 position, params Reward[] rewards)
        {
            view.ShowRewardsPopup(position, rewards);
        }
        public void ShowParticlesExplosion(Reward reward, Vector3 position)
        {
            view.ShowParticlesExplosion(reward, position);
        }

        public RewardVisualOptions PrepareVisualOptionsFor(Reward reward)
        {
            return view.PrepareVisualOptionsFor(reward);
        }
    }
}

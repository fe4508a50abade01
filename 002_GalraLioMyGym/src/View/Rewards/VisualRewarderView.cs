/*
 * Plays reward visuals on a canvas: icons flying to matching goals, popups listing rewards, and
 * particle bursts scaled to the amount. Start collects every RewardGoal in the scene into a
 * visible list and a hidden list and initializes them. Each request first builds a
 * RewardVisualOptions through PrepareVisualOptionsFor. There the first matching currency or
 * reward-type entry fills in the icon, particle count, material and normalized amount. CanvasPoint
 * turns screen positions into local canvas points using the assigned camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using static GalraLio.MyGym.View.UI.Icons;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.View.Rewards
{
    using View = strange.extensions.mediation.impl.View;
    public class VisualRewarderView: View, IVisualRewarder
    {
        [SerializeField, EditorAssigned, Header("Animation"), ReorderableList]
        protected List<RewardOptionsItem> rewards;
        [SerializeField, EditorAssigned, ReorderableList]
        protected List<CurrencyOptionsItem> currencies;
        [SerializeField, EditorAssigned, Header("Prefabs")]
        protected FlyingRewardItem flyingItemPrefab;
        [SerializeField, EditorAssigned]
        protected ParticleSystem explosionPrefab;
        [SerializeField, EditorAssigned]
        protected RewardsPopUp popUpPrefab;
        [SerializeField, EditorAssigned]
        protected Camera cam;
        
        private List<RewardGoal>        goals;
        private List<RewardGoal>        hiddenGoals;
        
        protected override void Start()
        {
            base.Start();
            
            var allGoals                = FindObjectsOfType<RewardGoal>().ToList();
            goals                       = allGoals.Where(goal => !goal.IsHidden).ToList();
            hiddenGoals                 = allGoals.Where(goal => goal.IsHidden).ToList();

            foreach (var goal in allGoals)
                goal.Init();
        }

        public void GiveRewardWithParticles(RewardOptions options, Action<RewardOptions> onCompleted)
        {
            var reward              = options.Reward;
            var visualOptions       = PrepareVisualOptionsFor(reward);
            
            var goal                = goals.FirstOrDefault(rewardGoal => rewardGoal.CanAccept(reward));
            var fromPos             = CanvasPoint(options.Particles.Position);

            // Falls back to a hidden goal when no visible goal accepts the reward or the chosen
            // one is inactive in the hierarchy.
            if (goal == null || !goal.gameObject.activeInHierarchy)
                goal                = hiddenGoals.FirstOrDefault(rewardGoal => rewardGoal.CanAccept(reward));

            if (goal == null)
            {
                // With no goal at all, the callback runs at once with the original options.
                onCompleted?.Invoke(options);
                return;
            }
            
            // Clears earlier subscribers before adding this request's handler. An earlier request
            // still in flight on the same goal then no longer receives its callback.
            goal.OnAnimationStart();
            goal.OnAnimationCompleted       += t => onCompleted?.Invoke(t);
            
            // Each item gets its index for staggering. With a count of zero nothing spawns and the
            // callback is not called.
            for (var i = 0; i < visualOptions.ParticlesCount; i++)
            {
                var item = Instantiate(flyingItemPrefab, transform, false);
                item.transform.localPosition= fromPos;
                item.SetSprite(visualOptions.Icon);
                item.Init(goal, i, options);
                item.Go();
            }
        }
        public void ShowRewardsPopup(Vector3 position, params Reward[] rewards)
        {
            var popup               = Instantiate(popUpPrefab, transform, false);
            popup.transform.localPosition   = CanvasPoint(position);
            popup.Init(
                rewards
                    .Select(reward => new KeyValuePair<Reward, RewardVisualOptions>(reward, PrepareVisualOptionsFor(reward)))
                    .ToList());

            // The exit tweens start right away, and the popup destroys itself when the move
            // finishes.
            popup.Hide(() => Destroy(popup.gameObject));
        }
        public void ShowParticlesExplosion(Reward reward, Vector3 position)
        {
            var visualOptions               = PrepareVisualOptionsFor(reward);
            
            var particlesGO                 = Instantiate(explosionPrefab, position, Quaternion.identity);

            var emission                    = particlesGO.emission;
            // Replaces the emission rate with a constant read from the prefab's curve at the
            // normalized amount.
            emission.rateOverTime           = emission.rateOverTime.Evaluate(visualOptions.NormalizedAmount);
            particlesGO.GetComponent<Renderer>().material   = visualOptions.ParticlesMaterial;
        }
        

        private Vector2 CanvasPoint(Vector3 screenPoint)
        {
            Vector2 localCursor;
            // Converts the screen point into a point local to this RectTransform, as seen through
            // cam.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), screenPoint, cam, out localCursor);
            return localCursor;
        }

        public RewardVisualOptions PrepareVisualOptionsFor(Reward reward)
        {
            var visualOptions               = new RewardVisualOptions
            {
                AmountText                  = $"{reward.RewardPrefix}{reward.Amount}"
            };

            OptionsItem optionsItem;
            // Currency rewards search the currencies list by currency type, and all other rewards
            // search the rewards list by reward type. The first match wins.
            if (reward is CurrencyReward currencyReward)
                optionsItem                 = currencies.FirstOrDefault(item => item.Type == currencyReward.CurrencyType);
            else
                optionsItem                 = rewards.FirstOrDefault(item => item.Type == reward.Type);

            // With no matching entry only AmountText is set, which leaves a particle count of zero
            // and no icon or material.
            optionsItem?.Apply(visualOptions, reward);

            return visualOptions;
        }
    }

    /// <summary>
    /// Plain values filled by PrepareVisualOptionsFor and read by the flying-item, popup and
    /// explosion code.
    /// </summary>
    public class RewardVisualOptions
    {
        public float NormalizedAmount { get; set; }
        public int ParticlesCount { get; set; }
        public string AmountText { get; set; }
        public Sprite Icon { get; set; }
        public Material ParticlesMaterial { get; set; }
    }
    [Serializable]
    public class OptionsItem
    {
        public int MaxExplosionWhen;
        public ParticlesCountType ParticlesCountType;
        public Material Particles;

        public virtual void Apply(RewardVisualOptions options, Reward reward)
        {
            // The amount relative to MaxExplosionWhen, clamped to 0..1: 50 out of 200 gives 0.25.
            options.NormalizedAmount = Mathf.Clamp01((float)reward.Amount / MaxExplosionWhen);
            options.ParticlesMaterial = Particles;

            // An unlisted count type leaves ParticlesCount as it was.
            switch (ParticlesCountType)
            {
                case ParticlesCountType.OneToOne:
                        options.ParticlesCount  = reward.Amount;
                        break;
                case ParticlesCountType.Logarithmic:
                        // Log base 1.3, floored and at least 1: an amount of 100 gives about 17.5,
                        // so 17.
                        options.ParticlesCount  = Mathf.Max(1, (int)Mathf.Log(reward.Amount, 1.3f));
                    break;
                case ParticlesCountType.Pow:
                    // An amount of 100 gives 1.7 * 3.98 ≈ 6.8, so 6. With no lower bound, an
                    // amount of 0 gives 0.
                    options.ParticlesCount      = (int)(1.7f * Mathf.Pow(reward.Amount, .3f));
                    break;
                case ParticlesCountType.DivideByTwo:
                        // Integer halving with a floor of 1: 7 gives 3, and 1 gives 1.
                        options.ParticlesCount  = Mathf.Max(1, reward.Amount / 2);
                    break;
                case ParticlesCountType.ConstantTen:
                        options.ParticlesCount  = 10;
                    break;
            }
        }
    }

    [Serializable]
    public class RewardOptionsItem : OptionsItem
    {
        public RewardType Type;
        public Sprite Icon;
        
        public override void Apply(RewardVisualOptions options, Reward reward)
        {
            base.Apply(options, reward);

            // Resources rewards take their icon from the resource itself; the cast expects such a
            // reward to be a ResourcesReward.
            if (reward.Type == RewardType.Resources)
                options.Icon = Storable.GetIcon(((ResourcesReward)reward).Resource);
            else
                options.Icon = Icon;
        }
    }
    
    [Serializable]
    public class CurrencyOptionsItem : OptionsItem
    {
        public Logic.Currencies.CurrencyType Type;

        public override void Apply(RewardVisualOptions options, Reward reward)
        {
            base.Apply(options, reward);
            
            // The icon comes from the currency type. The cast expects a CurrencyReward, which
            // PrepareVisualOptionsFor ensures for entries from this list.
            options.Icon = Currencies.IconByType(((CurrencyReward)reward).CurrencyType);
        }
    }
}

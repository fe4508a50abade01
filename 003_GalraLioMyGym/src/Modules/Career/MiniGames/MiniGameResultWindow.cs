/*
 * Result window for a finished mini-game. ParseOptions stores the options and initializes the view
 * model. It then either hides the lootbox view or arms it with the XP collector as its
 * before-opening action. A background click grants the XP reward directly. If a lootbox is shown,
 * the lootbox view then tries to collect it. Otherwise the no-rewards signal is dispatched and the
 * base background handling runs.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    public class MiniGameResultWindow : Window<MiniGameResultViewModel, MiniGameWindowOptions>
    {
        [SerializeField, EditorAssigned] private LootboxView lootboxView;

        public override WindowType Type => new MiniGameResultWindowType();
        protected override MiniGameWindowOptions DefaultOptions => new MiniGameWindowOptions();

        private MiniGameWindowOptions options;

        protected override void ParseOptions(MiniGameWindowOptions opts)
        {
            options = opts;
            ViewModel.InitWith(opts);

            if (opts.Lootbox == null)
            {
                lootboxView.gameObject.SetActive(false);
            }
            else
            {
                // Grants the XP just before the lootbox opens, using the options stored above.
                lootboxView.BeforeOpeningAction = XPRewardCollector;
                lootboxView.InitWith(opts.Lootbox);
                lootboxView.SetIsReadyToCollect(true);
            }
            
        }

        public override void OnBackgroundClick()
        {
            // Cleared first because XP is granted on the next line; if it stayed set, opening the
            // lootbox could run the collector again.
            lootboxView.BeforeOpeningAction = null;
            XPRewardCollector();

            if (lootboxView.gameObject.activeSelf)
            {
                lootboxView.TryCollect();
            }
            else
            {
                ViewModel.FireMiniGameCompleteWithoutRewards();
                base.OnBackgroundClick();
            }
        }

        private void XPRewardCollector()
        {
            // Depends on the options stored by ParseOptions, so that call must come first. Both
            // commands set the after-collect action to dispatch a default record on the save
            // channel.
            options.Careerist.ExpLevel.AddExp(options.XpReward, true);
            options.AfterCollectRewardAction?.Invoke();
        }
    }

    public class MiniGameResultWindowType : WindowType
    {
    }

    public class MiniGameWindowOptions : IWindowOptions
    {
        public Persons.Careerist Careerist { get; set; }
        public List<MiniGameResultRecord> Results { get; set; }
        public Lootbox Lootbox { get; set; }
        public int XpReward { get; set; }
        
        /// <summary>
        /// A public field rather than a property; the commands assign it after building the rest of
        /// the options.
        /// </summary>
        public Action AfterCollectRewardAction;
    }
}

/*
 * Shows the achievements button with a badge counting achievements that are completed but not yet
 * claimed, capped at "3+". The badge is refreshed when an achievement is completed or claimed,
 * when the rank changes, and once on game start. It is also refreshed each time HudElement
 * evaluates CanBeEnabled.
 */
using JetBrains.Annotations;
using System.Linq;
using GalraLio.MyGym.Logic.Achievements.Facade;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class AchievementsHudButton : HudButton
    {
        [Inject]
        public LogicRankAchievements Achievements { get; set; }

        [Inject]
        public AchievementComplete AchievementComplete { get; set; }

        [Inject]
        public AchievementClaimed AchievementClaimed { get; set; }

        [Inject]
        public RankUpdated RankUpdated { get; set; }

        [Inject]
        public GameStarted GameStarted { get; set; }

        [EditorAssigned, SerializeField, UsedImplicitly]
        protected Text counter;

        [EditorAssigned, SerializeField, UsedImplicitly]
        protected GameObject counterObject;

        /// <summary>
        /// The button is hidden in edit mode. Otherwise it appears only while at least one task is
        /// completed and unclaimed. The counter is refreshed here as a side effect, and only after
        /// HudElement's earlier checks have passed.
        /// </summary>
        protected override bool CanBeEnabled
        {
            get
            {
                if (Gui.windows.states.inEditMode)
                    return false;

                UpdateCounter();
                return Achievements.tasks.Count(t => t.completed && !t.claimed) > 0;
            }
        }

        protected override void Start()
        {
            base.Start();
            AchievementClaimed?.AddListener(UpdateCounter);
            AchievementComplete?.AddListener(UpdateCounter);
            GameStarted.AddOnce((bool isInitialSave) => UpdateCounter());
            RankUpdated?.AddListener(r => UpdateCounter());
        }

        private void UpdateCounter()
        {
            var questsCount = Achievements.tasks.Count(t => t.completed && !t.claimed);

            // Four or more unclaimed tasks show "3+": for example, 5 gives "3+" and 3 gives "3".
            // The badge object is hidden at zero.
            counter.text = questsCount > 3 ? "3+" : questsCount.ToString();
            counterObject.SetActive(questsCount > 0);
        }
    }
}

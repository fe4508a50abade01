/*
 * HUD button that opens the daily quests window and shows a badge with the count carried by the
 * DailyQuestsCountUpdated signal. It is hidden in edit mode, and until LogicQuests reports daily
 * quests available by level.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class DailyQuestsHudButton : HudWindowOpener
    {
        [Inject]
        public LogicQuests LogicQuests { get; set; }

        [Inject]
        public DailyQuestsCountUpdated DailyQuestsCountUpdated { get; set; }

        public override WindowType Type
        {
            get { return new DailyQuests(); }
        }

        [UsedImplicitly, EditorAssigned, SerializeField]
        protected Text questsCount;

        protected override bool CanBeEnabled
        {
            get { return !Gui.windows.states.inEditMode && LogicQuests.DailyQuests.IsAvailableByLevel(); }
        }

        protected override void Start()
        {
            base.Start();

            // The badge changes only when this signal fires. No count is read at Start, so the
            // badge keeps its scene state until the first dispatch.
            DailyQuestsCountUpdated.AddListener(OnDailyQuestsUpdated);
        }

        private void OnDailyQuestsUpdated(int count)
        {
            // Counts up to 3 are shown as digits and larger ones as "3+" (4 gives "3+"). The
            // text's parent object, the badge, is hidden at zero or below.
            questsCount.text = (count <= 3) ? count.ToString() : "3+";
            questsCount.transform.parent.gameObject.SetActive(count > 0);
        }
    }
}

/*
 * HUD button that opens the visitor quests window and shows the current/max quest counts pushed by
 * VisitorQuestsUpdated.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class VisitorQuestsHudButton : HudWindowOpener
    {
        [Inject]
        public LogicQuests LogicQuests { get; set; }

        [Inject]
        public VisitorQuestsUpdated QuestsUpdated { get; set; }

        [SerializeField, EditorAssigned]
        protected Text count;

        public override WindowType Type
        {
            get { return new WindowTypes.VisitorQuests(); }
        }

        protected override void Start()
        {
            base.Start();
            QuestsUpdated.AddListener(UpdateView);
        }

        /// <summary>
        /// For example, (2, 5) shows "2/5". Until the first signal arrives, the text keeps its
        /// prefab value.
        /// </summary>
        private void UpdateView(int current, int max)
        {
            count.text = $"{current}/{max}";
        }
    }
}

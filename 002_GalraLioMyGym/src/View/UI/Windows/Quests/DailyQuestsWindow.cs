/*
 * Window shell for the daily quests screen. It registers the DailyQuests window type and uses
 * empty default options. It parses nothing, and Start only defers to the base window, so the work
 * is done in the view model.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
    public class DailyQuestsWindow: Window<DailyQuestsWindowViewModel, DailyQuestsWindowOptions>
    {
        [SerializeField, EditorAssigned] protected Image back;
        [SerializeField, EditorAssigned] protected CanvasGroup mainWindow;
        public override WindowType Type => new DailyQuests();

        protected override DailyQuestsWindowOptions DefaultOptions => new DailyQuestsWindowOptions();

        /// <summary>
        /// The options carry no data, so there is nothing to read.
        /// </summary>
        protected override void ParseOptions(DailyQuestsWindowOptions opts)
        {
        }

        protected override void Start()
        {
            base.Start();
        }
    }
}

/*
 * HUD button that opens the daily bonus window and is shown only while the daily bonus reports
 * itself available. Whenever it is shown or hidden, it makes the nearest grid layout above it lay
 * out again.
 */
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class DailyBonusHudButton : HudWindowOpener
    {
        [Inject] public LogicQuests LogicQuests { get; set; }

        public override WindowType Type
        {
            get { return new WindowTypes.DailyBonus(); }
        }

        protected override bool CanBeEnabled
        {
            get { return LogicQuests.DailyBonus.IsAvailable(); }
        }

        protected override void OnElementShown(bool value)
        {
            // The search starts at the parent, so a GridLayoutGroup on this button itself is not
            // picked up. If none is found, nothing is done.
            var layoutGroup = transform.parent.GetComponentInParent<GridLayoutGroup>();

            if (!layoutGroup)
                return;

            // Disabling and re-enabling the GridLayoutGroup makes it position its children again
            // after this button changes visibility.
            layoutGroup.enabled = false;
            layoutGroup.enabled = true;
        }
    }
}

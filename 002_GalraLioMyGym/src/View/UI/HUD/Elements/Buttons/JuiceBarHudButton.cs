/*
 * HUD button for the juice bar feature, enabled while the feature can be unlocked or is pending.
 * On show it binds the active text's getter to GetUnlockTimerString, which both returns the label
 * and sets the badge. The label is the localized "idNew" with the badge on when unlockable,
 * "idReady" with the badge on when the room's skippable timer has run out, and otherwise the
 * remaining time with the badge off.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class JuiceBarHudButton : HudButton
    {
        [SerializeField, EditorAssigned]
        protected GameObject badge;

        [EditorAssigned, SerializeField]
        protected ActiveText activeText;

        [Inject]
        public LogicJuiceBar JuiceBar { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }

        protected override bool CanBeEnabled => JuiceBar.CanUseMyFeature.Type == Logic.CanUseFeatureResult.ResultType.AvailableForUnlock
                                                || JuiceBar.CanUseMyFeature.Type == Logic.CanUseFeatureResult.ResultType.Pending;

        protected override void OnElementShown(bool value)
        {
            // The getter is assigned only once, so later shows keep the same delegate.
            if (activeText.textGetter == null)
            {
                activeText.textGetter = GetUnlockTimerString;
            }
        }

        private string GetUnlockTimerString()
        {
            var canUse = JuiceBar.CanUseMyFeature;
            if (canUse.Type == Logic.CanUseFeatureResult.ResultType.AvailableForUnlock)
            {
                badge.SetActive(true);
                return Loc.Get("idNew");
            }

            if (canUse.Type == Logic.CanUseFeatureResult.ResultType.Pending)
            {
                var skippable = RoomManager.Get<JuiceBarRoom>().Skippable;
                if (skippable != null)
                {
                    // A TimeLeft of 0 or below counts as ready. For example, 90 left shows the
                    // formatted time and hides the badge.
                    if (skippable.TimeLeft <= 0)
                    {
                        badge.SetActive(true);
                        return Loc.Get("idReady");
                    }

                    badge.SetActive(false);
                    return PrintHelper.GetTimeString(skippable.TimeLeft);
                }
            }

            // Returned for any other state or when the room has no skippable, and the badge keeps
            // its last state.
            return string.Empty;
        }
    }
}

/*
 * HUD button for the sport club feature, enabled while the feature is unlockable or pending. Each
 * time it is shown it binds the active text to GetUnlockTimerString. That returns "idNew" with the
 * badge on when unlockable, and "idReady" with the badge on when the sport club room's skippable
 * timer is at or below zero. Otherwise it returns the remaining time with the badge off.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class SportClubHudButton : HudButton
    {
        [SerializeField, EditorAssigned]
        protected GameObject badge;
        [EditorAssigned, SerializeField]
        protected ActiveText time;

        [Inject]
        public LogicSportsmen LogicSportsmen { get; set; }
        [Inject]
        public IRoomManager RoomManager { get; set; }

        protected override bool CanBeEnabled => LogicSportsmen.CanUseMyFeature.Type == Logic.CanUseFeatureResult.ResultType.AvailableForUnlock
                                                || LogicSportsmen.CanUseMyFeature.Type == Logic.CanUseFeatureResult.ResultType.Pending;

        protected override void OnElementShown(bool value)
        {
            if (value)
            {
                // Reassigned on every show, and hiding does not clear it.
                time.textGetter = GetUnlockTimerString;
            }
        }

        private string GetUnlockTimerString()
        {
            var canUse = LogicSportsmen.CanUseMyFeature;
            if (canUse.Type == Logic.CanUseFeatureResult.ResultType.AvailableForUnlock)
            {
                badge.SetActive(true);
                return Loc.Get("idNew");
            }

            if (canUse.Type == Logic.CanUseFeatureResult.ResultType.Pending)
            {
                var skippable = RoomManager.Get<SportClubRoom>().Skippable;
                if (skippable != null)
                {
                    if (skippable.TimeLeft <= 0)
                    {
                        badge.SetActive(true);
                        return Loc.Get("idReady");
                    }

                    badge.SetActive(false);
                    return PrintHelper.GetTimeString(skippable.TimeLeft);
                }
            }

            // Any other state, or a room without a skippable, yields an empty string and leaves
            // the badge unchanged.
            return string.Empty;
        }
    }
}

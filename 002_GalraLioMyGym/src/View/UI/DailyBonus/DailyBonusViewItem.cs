/*
 * One day cell of the daily bonus list. Its write-only properties push state into named child
 * objects of genericView rather than storing it.
 */
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Data;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.DailyBonus
{
    public class DailyBonusViewItem : UIBaseViewListItem
    {
        public bool claimed
        {
            // Claimed shows the collected and ok marks and hides the bonus icon; unclaimed does
            // the reverse.
            set
            {
                genericView.SetActive("collected", value);
                genericView.SetActive("ok", value);
                genericView.SetActive("bonusIcon", !value);
            }
        }

        public Sprite sprite { set { genericView.GetComponent<UnityEngine.UI.Image>("bonusIcon").sprite = value; } }

        public int count { set { genericView.SetText("bonusCount", value.ToString()); } }

        public bool superBonus { set { genericView.SetActive("superBonus", value); } }

        public bool current { set { genericView.SetActive("current", value); } }

        public bool gray { set { genericView.SetActive("gray", value); } }

        public int dayNumber { set { SetDayNumber(value); } }

        private void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Writes the same localized label, for example the dailyBonusDay text followed by " 3" for
        /// day 3, into the gray, super and collected day texts. Whichever state is visible
        /// therefore shows the day.
        /// </summary>
        private void SetDayNumber(int day)
        {
            string baseLoc = Loc.Get("dailyBonusDay");
            genericView.SetText("grayDayCount", baseLoc + " " + day.ToString());
            genericView.SetText("superDayCount", baseLoc + " " + day.ToString());
            genericView.SetText("collectedDay", baseLoc + " " + day.ToString());
        }
    }
}

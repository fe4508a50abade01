/*
 * Daily bonus window view: a list of DailyBonusViewItem rows under the default items root, which
 * is set in Awake. It also has a close-button toggle and a timer text, both reached by child name
 * through genericView, and it reports the DailyBonus window type.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.DailyBonus
{
    public class DailyBonusView : UIBaseViewList<DailyBonusViewItem>
    {
        public bool btnCloseOn { set { genericView.SetActive("btnClose", value); } }

        public ActiveText timer
        {
            get { return genericView.GetComponent<ActiveText>("timer"); }
        }

        protected void Awake()
        {
            base.Awake();
            itemsRoot = DefaultItemsRoot();
        }

        /// <inheritdoc />
        public override WindowType Type => new WindowTypes.DailyBonus();
    }
}

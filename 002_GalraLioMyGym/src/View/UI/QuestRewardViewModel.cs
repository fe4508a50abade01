/*
 * Base data for one quest-reward entry: QuestRewardView fills the three format strings and the
 * bonus color after creating each model. BecomeSportsmanRewardViewModel adds nothing, so its type
 * alone marks the entry.
 */
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    [Binding]
    public abstract class QuestRewardViewModel
    {
        protected QuestRewardViewModel()
        {
            
        }

        public string NoBonusFormatString { get; set; }
        public string SingleBonusFormatString { get; set; }
        public string RangeBonusFormatString { get; set; }

        public Color BonusColor { get; set; }
    }

    [Binding]
    public class BecomeSportsmanRewardViewModel : QuestRewardViewModel
    {

    }
}

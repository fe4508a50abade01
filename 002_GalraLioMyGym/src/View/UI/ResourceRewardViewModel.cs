/*
 * Exposes a resource quest reward to UnityWeld binding. The amount is the plain base reward with
 * no bonus formatting, and the icon is looked up from the reward's storable resource.
 */
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    [Binding]
    public class ResourceRewardViewModel : QuestRewardViewModel
    {
        [Binding]
        public string Amount
        {
            get
            {
                // Shows only the base value, e.g. 12 becomes "12"; the bonus format strings and
                // the bonus colour are not used.
                return $"{Reward.baseReward}";
            }
        }

        [Binding]
        public Sprite Icon
        {
            get
            {
                return Logic.Storables.Storable.GetIcon(Reward.resource);
            }
        }

        private Logic.Quests.Base.ResourceQuestRewardItem Reward { get; set; }

        public ResourceRewardViewModel(Logic.Quests.Base.ResourceQuestRewardItem reward)
        {
            Reward = reward;
        }
    }
}

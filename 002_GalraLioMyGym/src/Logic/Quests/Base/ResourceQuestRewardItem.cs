/*
 * Quest reward for an amount of one storable resource kind. Two items merge only when they name
 * the same resource, summing their amounts, and PlayerReward grants that amount as a
 * ResourcesReward.
 */
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    public class ResourceQuestRewardItem : IQuestRewardItem, IHasPlayerReward
    {
        public readonly int baseReward;
        public readonly StorableType resource;


        public ResourceQuestRewardItem(StorableType resource, int amount)
        {
            baseReward = amount;
            this.resource = resource;
        }


        public bool MayBeCombinedWith(IQuestRewardItem another)
        {
            // Any other item type casts to null, giving a null compared with the resource and
            // therefore false.
            return (another as ResourceQuestRewardItem)?.resource == resource;
        }


        public IQuestRewardItem CombineWith(IQuestRewardItem another)
        {
            if (!MayBeCombinedWith(another))
            {
                throw new System.Exception("Trying to combine different quest rewards");
            }

            return (ResourceQuestRewardItem) another + this;
        }


        public override string ToString()
        {
            // Shows only the amount, not the resource.
            return $"{baseReward}";
        }


        public static ResourceQuestRewardItem operator +(ResourceQuestRewardItem left, ResourceQuestRewardItem right)
        {
            return new ResourceQuestRewardItem(left.resource, left.baseReward + right.baseReward);
        }

        public Reward PlayerReward => new ResourcesReward(resource, baseReward);
    }
}

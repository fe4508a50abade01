/*
 * Adds Christmas currencies to daily quest rewards while the timeline is in its reward-modifying
 * period and the player meets the configured minimum level. Otherwise the accumulated rewards pass
 * through untouched.
 */
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Modules.Xmas.Logic;

namespace GalraLio.MyGym.Modules.Xmas.Quests
{
    public class DailyQuestRewardXmasModifier : IQuestRewardModifier<DailyQuest>
    {
        private readonly XmasConfig config;
        private readonly IPlayerProfileManager profile;

        public DailyQuestRewardXmasModifier(XmasTimeline xmasTimeline, XmasConfig config, IPlayerProfileManager playerProfile)
        {
            this.config = config;
            profile = playerProfile;
            Timeline = xmasTimeline;
        }

        public XmasTimeline Timeline { get; set; }

        public QuestRewards ApplyChangeIfNecessaryTo(DailyQuest visitorQuestLogic, QuestRewards accumulatedResult)
        {
            if (profile.level < config.MinLevelToParticipate)
            {
                return accumulatedResult;
            }

            if (!Timeline.ItsTimeToModifyQuestsRewards)
            {
                return accumulatedResult;
            }
            // Seeding with the quest type's hash makes the draw repeatable, so the same quest type
            // gets the same extra reward, or none, every time this runs.
            var generator = new XmasExtraRewardGenerator(visitorQuestLogic.DailyQuestType.GetHashCode());
            if (!visitorQuestLogic.DailyQuestType.Equals(DailyQuestType.BackPack))
            {
                // Every type except BackPack gets a chance at 2 units of one currency, while
                // BackPack quests always get 4 of each of the three currencies.
                return generator.AddExtraReward(accumulatedResult, 2);
            }
            return generator.AddExtraEachRewards(accumulatedResult, 4);
        }
    }
}

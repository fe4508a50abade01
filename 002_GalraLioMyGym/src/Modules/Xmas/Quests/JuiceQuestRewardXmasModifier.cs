/*
 * Adds Christmas currency to juice quest rewards during the reward-modifying part of the Xmas
 * timeline, for players at or above the configured minimum level. In every other case the
 * accumulated rewards are returned unchanged.
 */
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Currencies;

namespace GalraLio.MyGym.Modules.Xmas.Quests
{
    public class JuiceQuestRewardXmasModifier : IQuestRewardModifier<JuiceQuestLogic>
    {
        private readonly XmasConfig config;
        private readonly IPlayerProfileManager profile;

        public JuiceQuestRewardXmasModifier(XmasTimeline xmasTimeline, XmasConfig config, IPlayerProfileManager playerProfile)
        {
            Timeline = xmasTimeline;
            this.config = config;
            profile = playerProfile;
        }

        public XmasTimeline Timeline { get; set; }

        public QuestRewards ApplyChangeIfNecessaryTo(JuiceQuestLogic visitorQuestLogic, QuestRewards accumulatedResult)
        {
            // Level is checked first, so a low-level player is skipped even while the event is
            // running.
            if (profile.level < config.MinLevelToParticipate)
            {
                return accumulatedResult;
            }

            if (!Timeline.ItsTimeToModifyQuestsRewards)
            {
                return accumulatedResult;
            }

            // Seeded with the juicer id, so the roughly 40% chance of 1 extra currency unit is
            // decided once per juicer id and not per run.
            return new XmasExtraRewardGenerator(visitorQuestLogic.JuicerId)
                .AddExtraReward(accumulatedResult, 1);
        }
    }
}

/*
 * Adds Christmas currency to visitor quest rewards behind the same level and timeline gates as the
 * other Xmas quest modifiers.
 */
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Modules.Xmas.Currencies;
using GalraLio.MyGym.Modules.Xmas.Logic;

namespace GalraLio.MyGym.Modules.Xmas.Quests
{
    public class VisitorQuestRewardXmasModifier : IQuestRewardModifier<VisitorQuestLogic>
    {
        private readonly XmasConfig config;
        private readonly IPlayerProfileManager profile;

        public VisitorQuestRewardXmasModifier(XmasTimeline xmasTimeline, XmasConfig config, IPlayerProfileManager playerProfile)
        {
            Timeline = xmasTimeline;
            this.config = config;
            profile = playerProfile;
        }

        public XmasTimeline Timeline { get; set; }

        public QuestRewards ApplyChangeIfNecessaryTo(VisitorQuestLogic visitorQuestLogic, QuestRewards accumulatedResult)
        {
            // Both gates return the input rewards exactly as they were passed in.
            if (profile.level < config.MinLevelToParticipate)
            {
                return accumulatedResult;
            }

            if (!Timeline.ItsTimeToModifyQuestsRewards)
            {
                return accumulatedResult;
            }

            // The visitor id is the seed, so each visitor either always adds 1 unit of a single
            // currency or always adds nothing, however often this is evaluated.
            return new XmasExtraRewardGenerator(visitorQuestLogic.VisitorId)
                    .AddExtraReward(accumulatedResult, 1);
        }
    }
}

/*
 * Outcome of a hint request: Ok marks the hint as performed, while Error leaves HintPerformed
 * false and carries a localization id for the message.
 */
namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public struct QuestHintResult
    {
        public static QuestHintResult Ok
        {
            get { return new QuestHintResult() {ErrorLocId = null, HintPerformed = true}; }
        }

        public static QuestHintResult Error
        {
            get { return new QuestHintResult() {ErrorLocId = "cantCompleteDailyQuest"}; }
        }

        public bool HintPerformed;
        public string ErrorLocId;
    }
}

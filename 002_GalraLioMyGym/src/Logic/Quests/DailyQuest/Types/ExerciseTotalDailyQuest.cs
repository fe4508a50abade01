/*
 * Counts every exercise performed with no filter on which one, so each use or end event adds one
 * step. Its hint picks a random selectable visitor other than the one already selected, preferring
 * one who is not training, and hides the window. If there is no such visitor, it reports an error.
 */
namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    using GalraLio.MyGym.Core.Assets;
    using GalraLio.MyGym.Core.Strange.Signals;
    using Data;
    using Data.Person;
    using Data.Quests.DailyQuest;
    using Estate;
    using Persons;
    using System.Linq;
    using UnityEngine;
    using View.UI;
    using Visitor;
    public class ExerciseTotalDailyQuest : ExerciseBasedDailyQuest
    {
        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }
        
        public override DailyQuestType DailyQuestType
        {
            get { return DailyQuestType.ExerciseTotal; }
        }

        public override string Title
        {
            get { return Loc.Get("dailyQuestTypeExerciseTotalQuestSubTitle"); }
        }

        public override Sprite Icon
        {
            get { return Icons.General.AnyExercise; }
        }

        public ExerciseTotalDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers)
        {
        }

        protected override void OnExerciseUseEvent(Exercise exercise)
        {
            // There is no filter here, so even a null exercise counts as a step.
            CompleteStep();
        }

        protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            CompleteStep();
        }

        public override QuestHintResult PerformHint()
        {
            // The already selected character is excluded, so the hint always moves the selection
            // to someone else.
            var visitors = PersonManager.persons.Values.OfType<PersonVisitor>()
                    .Where(visitor => visitor.id != PersonManager.selectedCharacterId)
                    .Where(visitor => visitor.isSelectable)
                    .ToList();
            if (!visitors.Any())
            {
                return QuestHintResult.Error;
            }
            visitors.Shuffle();
            // An idle visitor is preferred; if all candidates are training, the first one after
            // shuffling is selected.
            var selected = visitors.FirstOrDefault(visitor => !visitor.isTraining);
            PersonManager.SelectCharacterRequest(selected?.id ?? visitors.First().id);
            WindowHideRequest.Dispatch();
            return QuestHintResult.Ok;
        }
    }
}

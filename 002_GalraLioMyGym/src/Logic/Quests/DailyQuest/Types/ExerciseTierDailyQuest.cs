/*
 * Counts exercises of one tier, where RelatedId holds the tier number; either exercise event adds
 * a step when the exercise's tier equals it. The title maps the tier to a localized name and order
 * text. The hint looks only at visitors that have a visitor quest. It collects those whose
 * unfinished objectives an exercise of this tier could serve, then selects one of them and hides
 * the window.
 */
namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    using GalraLio.MyGym.Core.Assets;
    using GalraLio.MyGym.Core.Strange.Signals;
    using Data;
    using Data.Person;
    using Data.Quests.DailyQuest;
    using Data.Quests.Visitor;
    using Estate;
    using Persons;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using View.UI;
    using Visitor;
    public class ExerciseTierDailyQuest : ExerciseBasedDailyQuest
    {
        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }
        
        public override DailyQuestType DailyQuestType
        {
            get { return DailyQuestType.ExerciseTier; }
        }

        public override string Title
        {
            get
            {
                string tierName;
                string tierOrder;
                // Tiers 0 and 1 share the first-tier text. An unknown tier falls back to the
                // default strings and logs an error, but a title is still returned.
                switch (data.relatedId)
                {
                    case 0:
                    case 1:
                        tierName  = Loc.Get("dailyQuestFirstTierName");
                        tierOrder = Loc.Get("dailyQuestFirstOrderOfOftier");
                        break;
                    case 2:
                        tierName  = Loc.Get("dailyQuestSecondTierName");
                        tierOrder = Loc.Get("dailyQuestSecondOrderOfOftier");
                        break;
                    case 3:
                        tierName  = Loc.Get("dailyQuestThirdTierName");
                        tierOrder = Loc.Get("dailyQuestThirdOrderOfOftier");
                        break;
                    default:
                        tierName  = Loc.Get("dailyQuestDefaultTierName");
                        tierOrder = Loc.Get("dailyQuestDefaultOrderOfOftier");
                        GalraLio.Debug.LogError("Wrong tier type");
                        break;
                }
                return Loc.Get("dailyQuestTypeExerciseTierQuestSubTitle", tierName, tierOrder);
            }
        }

        public override Sprite Icon
        {
            get { return Icons.General.AnyEquipment; }
        }

        public override Sprite SecondaryIcon
        {
            get
            {
                var guiSpritesCollection = SingletonResource<GUICollections>.instance;
                // RelatedId is used directly as the index into the exercise level sprites; for
                // example, tier 2 picks element 2.
                return guiSpritesCollection.exerciseLevelSpritesList.array[RelatedId];
            }
        }

        public ExerciseTierDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers)
        {
        }

        protected override void OnExerciseUseEvent(Exercise exercise)
        {
            // exercise?.tier is null for a null exercise, so Equals returns false and no step is
            // added.
            if (RelatedId.Equals(exercise?.tier))
            {
                CompleteStep();
            }
        }

        protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            if (RelatedId.Equals(exercise?.tier))
            {
                CompleteStep();
            }
        }

        public override QuestHintResult PerformHint()
        {
            var visitors = PersonManager.persons.Values.OfType<PersonVisitor>()
                    .Where(visitor => visitor.visitorQuest != null)
                    .ToList();
            var correctVisitors = new List<PersonVisitor>();
            foreach (var visitor in visitors)
            {
                // Only unfinished objectives are checked, so a visitor whose relevant objectives
                // are all completed is skipped.
                var logics = visitor.visitorQuest.Objectives.Where(logic => !logic.Completed).ToList();
                // An open stats objective qualifies the visitor whatever the tier.
                if (logics.Any(logic => logic.Type == VisitorQuestType.Stats))
                {
                    correctVisitors.Add(visitor);
                }
                // An open exercise objective qualifies only when its exercise has this quest's
                // tier; for example, relatedId 2 accepts a tier-2 exercise objective.
                if (logics.Any(logic => logic.Type == VisitorQuestType.Exercise && logic.Exercise.tier == data.relatedId))
                {
                    correctVisitors.Add(visitor);
                }
            }
            // No visitor can use a hint, so the Error result carries its message id back to the
            // caller.
            if (!correctVisitors.Any())
            {
                return QuestHintResult.Error;
            }
            correctVisitors.Shuffle();
            // After shuffling, a visitor who is not already training is preferred. If every
            // candidate is training, the first one in shuffled order is selected.
            var selected = correctVisitors.FirstOrDefault(visitor => !visitor.isTraining);
            PersonManager.SelectCharacterRequest(selected?.id ?? correctVisitors.First().id);
            WindowHideRequest.Dispatch();
            return QuestHintResult.Ok;
        }
    }
}

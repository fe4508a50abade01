/*
 * Counts stat points gained in one exercise type, where RelatedId holds the ExerciseType value. An
 * exercise adds as many steps as it raises the matching stat; for example, arms 3 on an arms quest
 * completes three steps. Ended exercises count only for visitors and only for certain initiators.
 * The hint selects a visitor whose unfinished visitor quest objectives involve the same exercise
 * type.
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
    public class StatsDailyQuest : ExerciseBasedDailyQuest
    {
        [Inject]
        public IPersonManager PersonManager { get; set; }

        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }

        public override DailyQuestType DailyQuestType
        {
            get { return DailyQuestType.Stats; }
        }

        public override string Title
        {
            // The stat name key is built by appending the ExerciseType enum name to "id".
            get { return Loc.Get("dailyQuestTypeStatsQuestSubTitle", Loc.Get("id" + (ExerciseType) data.relatedId)); }
        }

        public override Sprite Icon
        {
            get
            {
                var guiSpritesCollection = SingletonResource<GUICollections>.instance;
                // The sprite index comes from the exercise type through GUICollections rather than
                // from RelatedId directly.
                return guiSpritesCollection.stateSpritesList.array[GUICollections.GetIconIdxForExerciseType((ExerciseType) RelatedId)];
            }
        }

        public StatsDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers)
        {
        }

        protected override void OnExerciseUseEvent(Exercise exercise)
        {
            // Each stat with a positive value is reported separately, and OnStatsUp ignores all
            // but the one matching the quest's type.
            if (exercise.stats.arms > 0)        OnStatsUp(ExerciseType.Arms, exercise.stats.arms);
            if (exercise.stats.legs > 0)        OnStatsUp(ExerciseType.Legs, exercise.stats.legs);
            if (exercise.stats.cardio > 0)      OnStatsUp(ExerciseType.Cardio, exercise.stats.cardio);
            if (exercise.stats.torso > 0)       OnStatsUp(ExerciseType.Torso, exercise.stats.torso);
        }

        protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise,
            ExerciseInitiator initiator, ExerciseFlags flags)
        {
            if(exercise == null)
                return;
            // Persons who are not visitors never add progress.
            if (person is PersonVisitor)
            {
                switch (initiator)
                {
                    // Exercises started by a trainer count only when the EndsInOffline flag is
                    // clear; initiators not listed here are ignored.
                    case ExerciseInitiator.Player:
                    case ExerciseInitiator.Auto:
                    case ExerciseInitiator.Trainer when (flags & ExerciseFlags.EndsInOffline) == 0:
                    case ExerciseInitiator.DebugAutoPlay:
                            OnExerciseUseEvent(exercise);
                        break;
                }
            }
        }

        private void OnStatsUp(ExerciseType type, int value)
        {
            // Adds value steps at once, so progress follows the stat amount rather than the number
            // of exercises.
            if (RelatedId.Equals((int) type))
                CompleteSteps(value);
        }
        public override QuestHintResult PerformHint()
        {
            var visitors = PersonManager.persons.Values.OfType<PersonVisitor>()
                    .Where(visitor => visitor.visitorQuest != null)
                    .ToList();
            var correctVisitors = new List<PersonVisitor>();
            foreach (var visitor in visitors)
            {
                var logics = visitor.visitorQuest.Objectives.Where(logic => !logic.Completed).ToList();
                // A visitor qualifies through an open stats objective of this quest's exercise
                // type.
                if (logics.Any(logic => logic.Type == VisitorQuestType.Stats && (int)logic.ExerciseType == data.relatedId))
                {
                    correctVisitors.Add(visitor);
                }
                // A visitor also qualifies through an open exercise objective whose exercise's
                // stats type matches.
                if (logics.Any(logic => logic.Type == VisitorQuestType.Exercise && (int)logic.Exercise.stats.Type == data.relatedId))
                {
                    correctVisitors.Add(visitor);
                }
            }
            if (!correctVisitors.Any())
            {
                return QuestHintResult.Error;
            }
            correctVisitors.Shuffle();
            // After shuffling, a visitor who is not training is preferred; otherwise the first one
            // in shuffled order is selected.
            var selected = correctVisitors.FirstOrDefault(visitor => !visitor.isTraining);
            PersonManager.SelectCharacterRequest(selected?.id ?? correctVisitors.First().id);
            WindowHideRequest.Dispatch();
            return QuestHintResult.Ok;
        }
    }
}

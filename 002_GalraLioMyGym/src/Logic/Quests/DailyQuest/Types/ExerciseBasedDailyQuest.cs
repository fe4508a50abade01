/*
 * Abstract base for daily quests driven by exercises. Subscribe wires the exercise use signal and
 * the static character-ended-exercise event to two abstract handlers, and Unsubscribe detaches
 * both. Subclasses decide when a step completes.
 */
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public abstract class ExerciseBasedDailyQuest : DailyQuest
    {
        [Inject]
        public UsesExerciseSignal UsesExerciseSignal { get; set; }

        protected ExerciseBasedDailyQuest(DailyQuestData data, 
            Visitor.IQuestRewardModifier<DailyQuest>[] modifiers = null) 
            : base(data, modifiers) { }

        public override void Subscribe()
        {
            // The signal is added through TryAddListener behind a null check, so a missing signal
            // is skipped, while the static event is always attached.
            UsesExerciseSignal?.TryAddListener(OnExerciseUseEvent);
            CharacterEndedExerciseEvent.Event += OnCharacterEndedExerciseEvent;
        }

        public override void Unsubscribe()
        {
            UsesExerciseSignal?.RemoveListener(OnExerciseUseEvent);
            // Removing the handler from the static event must pair with Subscribe; otherwise the
            // event keeps calling this quest.
            CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent;
        }

        protected abstract void OnExerciseUseEvent(Data.Exercise exercise);

        protected abstract void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Data.Exercise exercise,
            ExerciseInitiator initiator, ExerciseFlags flags);
    }
}

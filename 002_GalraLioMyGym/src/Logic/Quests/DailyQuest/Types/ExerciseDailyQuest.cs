/*
 * Tracks a daily quest that counts uses of one specific exercise and, when asked for a hint,
 * points the player at the equipment for it. Both exercise events add a step only when the
 * exercise id matches RelatedId. The hint first tries to select equipment already placed for that
 * exercise. Failing that, it opens the shop on the equipment category, filtered to that equipment
 * type.
 */
namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    using GalraLio.MyGym.Core.Assets;
    using GalraLio.MyGym.Core.Strange.Signals;
    using Data;
    using Data.Estate.Static;
    using Data.Person;
    using Data.Quests.DailyQuest;
    using Estate;
    using Estate.Facade;
    using Persons;
    using Shop.Facade;
    using UnityEngine;
    using View.UI;
    using View.UI.Windows;
    using View.UI.Windows.General;
    using View.UI.WindowTypes;
    using Visitor;
    public class ExerciseDailyQuest : ExerciseBasedDailyQuest
    {
        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }

        public override DailyQuestType DailyQuestType
        {
            get { return DailyQuestType.Exercise; }
        }

        public override string Title
        {
            // The localized exercise name is looked up first and passed as the argument of the
            // subtitle format string.
            get { return Loc.Get("dailyQuestTypeExerciseQuestSubTitle", Loc.Get(data.exercise.locNameId)); }
        }

        public override Sprite Icon
        {
            get
            {
                var guiSpritesCollection = SingletonResource<GUICollections>.instance;
                // The sprite arrays are indexed directly by the exercise's icon and tier values,
                // so those values must lie within the arrays' bounds.
                return guiSpritesCollection.exerciseSpritesList.array[Exercise.icon];
            }
        }

        public override Sprite SecondaryIcon
        {
            get
            {
                var guiSpritesCollection = SingletonResource<GUICollections>.instance;
                return guiSpritesCollection.exerciseLevelSpritesList.array[Exercise.tier];
            }
        }

        public ExerciseDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) : base(data, modifiers)
        {
        }

        protected override void OnExerciseUseEvent(Exercise exercise)
        {
            // RelatedId is compared against the nullable id, so a null exercise gives no match
            // rather than a throw.
            if (RelatedId.Equals(exercise?.id))
            {
                CompleteStep();
            }
        }

        protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            if (RelatedId.Equals(exercise?.id))
            {
                CompleteStep();
            }
        }

        public override QuestHintResult PerformHint()
        {
            // When matching equipment is found, it is selected and the open window is hidden so
            // the selection can be seen.
            var equipment = EquipmentManager.FindEquipment(data.exercise.equipment.id);
            if (equipment != null)
            {
                EquipmentManager.SelectEquipmentRequest(equipment.id);
                WindowHideRequest.Dispatch();
                return QuestHintResult.Ok;
            }
            // No equipment was found, so the shop window is opened instead; the hint still reports
            // Ok because the player was shown somewhere to go.
            WindowWithOptionsRequest.Dispatch(new XShop(),
                new ShopWindowOptions()
                {
                    Category = ShopItemType.Equipment, ShowEstateType = data.exercise.equipment
                });
            return QuestHintResult.Ok;
        }
    }
}

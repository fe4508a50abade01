/*
 * Completes a step when a character finishes an exercise on the quest's equipment, or when an
 * exercise bound to that equipment is used. The exercise-based base class wires both sources to
 * the two overrides here, and this class adds its own equipment title and icon. Its hint selects
 * the player's equipment of that type or, when none is found, opens the shop focused on it.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms;
using static GalraLio.MyGym.Data.Stats;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Shop;
using static GalraLio.MyGym.View.UI.Icons;
using UnityEngine.SocialPlatforms;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class EquipmentDailyQuest : ExerciseBasedDailyQuest
    {
        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public IResourcesProvider ResourcesProvider { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        
        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }

        public EquipmentDailyQuest(DailyQuestData data,
            IQuestRewardModifier<DailyQuest>[] modifiers = null)
            : base(data, modifiers) { }

        public override DailyQuestType DailyQuestType => DailyQuestType.Equipment;

        /// <summary>
        /// The equipment name is localized first and then inserted into the title format.
        /// </summary>
        public override string Title =>
            Data.Loc.Get("dailyQuestTypeEquipmentQuestSubTitle", Data.Loc.Get(data.equipment.locNameId));

        public override Sprite Icon => ResourcesProvider.GetEquipmentIcon(data.equipment.locNameId);

        protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment,
            Data.Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            // When neither the equipment nor the exercise names an equipment there is nothing to
            // compare, so the event is dropped.
            if (equipment?.estateType == null && exercise?.equipment == null)
            {
                return;
            }

            // A direct match on the equipment's estate type completes the step and returns, so the
            // exercise check below cannot count the same event a second time.
            if (equipment?.estateType?.id == RelatedId)
            {
                CompleteStep();
                return;
            }

            // Otherwise the exercise's own equipment decides, through the same check the use
            // signal runs.
            OnExerciseUseEvent(exercise);
        }

        protected override void OnExerciseUseEvent(Data.Exercise exercise)
        {
            // The quest's RelatedId is compared with the id of the exercise's equipment; a missing
            // exercise or equipment reaches Equals as null.
            if (RelatedId.Equals(exercise?.equipment?.id))
            {
                CompleteStep();
            }
        }

        public override QuestHintResult PerformHint()
        {
            // Looks up equipment by the quest's type id. A found item is selected after a window
            // hide request; otherwise the shop opens on that type. Both branches return Ok.
            var equipment = EquipmentManager.FindEquipment(data.equipment.id);
            if (equipment != null)
            {
                WindowHideRequest.Dispatch();
                EquipmentManager.SelectEquipmentRequest(equipment.id);
                return QuestHintResult.Ok;
            }
            else
            {
                var options = new ShopWindowOptions()
                {
                    Category = ShopItemType.Equipment,
                    ShowEstateType = data.equipment
                };
                WindowWithOptionsRequest.Dispatch(new View.UI.WindowTypes.XShop(), options);
                return QuestHintResult.Ok;
            }
        }
    }
}

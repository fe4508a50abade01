/*
 * Completes a step when the player buys equipment whose estate type matches the quest's equipment.
 * Its hint opens the shop on the equipment category, focused on that type. Listening runs from
 * Subscribe until Unsubscribe, and the icon comes from the equipment-based base class.
 */
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rooms;
using static GalraLio.MyGym.Data.Stats;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Person;
using UnityEngine.SocialPlatforms;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Shop;
using static GalraLio.MyGym.View.UI.Icons;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class BuyEquipDailyQuest : EquipmentBasedDailyQuest
    {
        [Inject]
        public EquipDecorBought EquipDecorBought { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        public BuyEquipDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null)
            : base(data, modifiers) { }

        public override DailyQuestType DailyQuestType => DailyQuestType.BuyEquip;
        /// <summary>
        /// The equipment's locNameId is passed to the format exactly as stored.
        /// </summary>
        public override string Title => Data.Loc.Get("daiyleQuestbuyEquip", data.equipment.locNameId);

        public override void Subscribe()
        {
            EquipDecorBought.AddListener(OnEquipBought);
        }

        private void OnEquipBought(Equipment equipment)
        {
            // Matching is by estate type id, so buying any item of that type counts.
            if (equipment.estateType.id == data.equipment.id)
            {
                CompleteStep();
            }
        }

        public override void Unsubscribe()
        {
            // The null-conditional call lets Unsubscribe run even when injection never set the
            // signal.
            EquipDecorBought?.RemoveListener(OnEquipBought);
        }

        public override QuestHintResult PerformHint()
        {
            // Requests the shop window with the Equipment category and this quest's estate type
            // shown, and returns Ok once the request is dispatched.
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

/*
 * Abstract base for daily quests tied to one equipment type taken from the quest data. It supplies
 * the icon by looking up that equipment's locNameId through the resources provider, and
 * BuyEquipDailyQuest builds on it.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Content;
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
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public abstract class EquipmentBasedDailyQuest : DailyQuest
    {
        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        [Inject]
        public IResourcesProvider ResourcesProvider { get; set; }

        protected EquipmentBasedDailyQuest(DailyQuestData data,
            IQuestRewardModifier<DailyQuest>[] modifiers = null)
            : base(data, modifiers) { }

        /// <summary>
        /// Reads data.equipment on every access, so the quest data must carry an equipment entry
        /// for the icon to resolve.
        /// </summary>
        public override Sprite Icon => ResourcesProvider.GetEquipmentIcon(data.equipment.locNameId);

    }
}

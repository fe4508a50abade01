using System.Collections.Generic;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.DailyBonus;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.DailyQuest.Types;
using Xunit;

namespace MyGym.Tests.Profile
{
    /// <summary>Daily quests: a generated quest fulfilled the game's way and claimed from the window.</summary>
    public class DailyQuestJobTests
    {
        [Fact]
        public void BoughtEquipmentQuestClaimedFromTheWindowPaysAndFillsTheBackpack()
        {
            using var game = new GameRun();
            game.Run("--frames 800 --click " + GameRun.AcceptLegal);
            // The returning player's save raised to level 3, where daily quests open (the game's own packer).
            game.EditSave(save => save["PlayerProfile"]["data"]["level"] = 3);

            // The starter quests: the backpack and buying a treadmill (the shop's first item), then a tap on the quest
            // and a second tap on the claimed card (it has flipped to its cooldown: nothing more is paid).
            var log = game.Run("--frames 1300 --click 900:shop,950:btnEquipment,1000:item0/btnBuy,1050:placementConfirm,1100:dailyQuests,1150:quest0,1250:quest0");

            Assert.Contains("Equipment Purchase (Equipment Name=equipTreadmill", log);
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.DailyQuests", log);
            Assert.Contains("DailyQuestComplete (Level=3, Quest Type=BuyEquip, Reward XP amount=15, Reward Coins amount=80)", log);
            Assert.Contains("[Report] level 3, experience 15, coins 180, bucks 10", log); // 200 - 100 for the treadmill + 80
            Assert.Contains("[Report] daily quests: BackPack 1/1 completed BuyEquip 1/1 claimed; window backpack 1/1", log);
        }
    }

    /// <summary>The daily quest rules behind the claim, through the game's quest classes.</summary>
    [Collection("DataTables")]
    public class DailyQuestRulesTests
    {
        [Fact]
        public void UnfinishedQuestClaimGivesNothingAndOnlyAClaimFillsTheBackpack()
        {
            typeof(DataTables).GetProperty(nameof(DataTables.DailyQuestSettings)).SetValue(DataTables.instance, new DailyQuestSettings
            {
                QuestConfigs = new[] { new DailyQuestConfig { Type = DailyQuestType.BackPack, Goal = new[] { JMath.To(1) } } },
            });
            var treadmill = new EstateType { id = 1 };
            var claimed = new QuestClaimed<DailyQuest, DailyQuestData>();
            var completed = new QuestCompleted<DailyQuest, DailyQuestData>();
            var bought = new EquipDecorBought();
            var paid = new List<DailyQuestType>(); // the manager pays on each QuestClaimed
            claimed.AddListener(quest => paid.Add(quest.DailyQuestType));
            var buy = (BuyEquipDailyQuest) DailyQuest.Create(new DailyQuestData { dailyQuestType = DailyQuestType.BuyEquip, iterationsGoal = 1, equipment = treadmill });
            buy.EquipDecorBought = bought;
            var backpack = (BackPackDailyQuest) DailyQuest.Create(new DailyQuestData { dailyQuestType = DailyQuestType.BackPack, iterationsGoal = 1 });
            backpack.DailyQuestClaimed = claimed;
            foreach (var quest in new DailyQuest[] { buy, backpack })
            {
                quest.QuestClaimed = claimed;
                quest.QuestCompleted = completed;
                quest.TimeOutProvider = Fake<IDailyQuestsTimeOutProvider>.With((method, args) => 600f);
                quest.Subscribe();
            }

            bought.Dispatch(Bought(new EstateType { id = 2 })); // a bench does not count
            Assert.False(buy.Claim());
            Assert.Empty(paid);
            Assert.Equal(0, backpack.IterationsDone);

            bought.Dispatch(Bought(treadmill));
            Assert.True(buy.Claim());

            Assert.Equal(new[] { DailyQuestType.BuyEquip }, paid);
            Assert.True(backpack.Completed);
            Assert.NotNull(buy.Timer); // the quest's cooldown before a new one
            buy.Unsubscribe();
            backpack.Unsubscribe();
        }

        private static Equipment Bought(EstateType type)
        {
            var equipment = new Equipment();
            equipment.Init(new EquipmentData(0, type, RoomType.Club, 80));
            return equipment;
        }
    }
}

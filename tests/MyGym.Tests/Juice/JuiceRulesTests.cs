using System;
using System.Reflection;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.JuiceBar;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.Actors;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Juice
{
    /// <summary>
    /// The juice bar's rules, through its logic as the game binds it.
    /// </summary>
    public class JuiceRulesTests
    {
        /// <summary>The juice bar's presentation as far as the refused juice reaches it: the offer to buy the missing fruit.</summary>
        private class ShortagePresenter : PresentationJuiceBarBase
        {
            public JuiceRecipesTableData ShortageOf;
            public override void BuyShortageOfFruits(JuiceRecipesTableData recipe) => ShortageOf = recipe;
            public override void InitTree(string name, bool unlocked, bool canUnlock, int unlockLevel, Cost unlockCost, int numFruits, int maxFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft) { }
            public override void UpdateFruitTree(string name, bool unlocked, bool canUnlock, int numFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft) { }
            public override GameObject GetCursorObject(IFruitTreeActor actor) => null;
        }

        /// <summary>
        /// An apple juice costs two apples: a player who cannot pay them gets no order and spends nothing;
        /// the presentation is asked to offer the shortage instead.
        /// </summary>
        [Fact]
        public void MakingAJuiceWithoutEnoughFruitIsRefused()
        {
            var recipe = new JuiceRecipesTableData
            {
                id = new AppleJuice(), loc_id = "juiceApple", make_time = TimeSpan.FromSeconds(20),
                ingredient_1 = new Apple(), ingredient_1_count = 2,
                ingredient_2 = Storable.Unknown, ingredient_3 = Storable.Unknown, ingredient_4 = Storable.Unknown,
            };
            ItemPrice asked = null;
            var spent = false;
            var logic = new LogicJuiceBar
            {
                PlayerProfile = Fake<IPlayerProfileManager>.With((name, args) =>
                {
                    if (name == nameof(IPlayerProfileManager.CanSpend)) asked = (ItemPrice)args[0];
                    if (name == nameof(IPlayerProfileManager.SpendMoney)) spent = true;
                    return null; // CanSpend: false, the apples are missing
                }),
            };
            var go = new GameObject("JuiceBar presenter");
            go.SetActive(false);
            var presenter = go.AddComponent<ShortagePresenter>();
            typeof(LogicComponent<PresentationJuiceBarBase, LogicJuiceBar>).GetField("epm", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(logic, presenter);

            Assert.False(logic.Make(recipe));

            Assert.Empty(logic.Orders);
            Assert.False(spent);
            Assert.Same(recipe, presenter.ShortageOf);
            var apples = Assert.Single(asked.Resources);
            Assert.Equal("Fruit_01", apples.Type.Id);
            Assert.Equal(2, apples.Amount);
        }

        /// <summary>
        /// A regrowth timer made again with progress carried over (as after a collection mid-regrowth) gives
        /// the next fruit once the countdown to it is over, not a whole period after the timer was made.
        /// </summary>
        [Fact]
        public void AFruitRegrowingFromCarriedProgressArrivesWhenItsCountdownEnds()
        {
            var tree = new FruitTree { unlocked = true, numFruits = 1, maxFruitsRegenTimer = new TimerFloat(90f) };
            var logic = new FruitTreeLogic(tree, new FruitTreeDefinition { maxFruits = 3, regenTime = TimeSpan.FromSeconds(60) });
            Assert.InRange(logic.RegenNextTimeLeft, 29f, 30f);

            tree.maxFruitsRegenTimer.FastForward(30f);

            Assert.True(logic.UpdateTimerAndFruits());
            Assert.Equal(2, logic.NumFruits);
        }

        /// <summary>
        /// Juicers come while the built juice bar has fewer of them than seats: a seat is a piece of juice-bar
        /// equipment of a usable type (a stool, active decor), not its plain decor nor the Club's machines.
        /// </summary>
        [Fact]
        public void OnlyTheJuiceBarsUsableEquipmentSeatsJuicers()
        {
            Equipment Piece(int id, EstateType.Subtype type, RoomType room)
            {
                var equipment = new Equipment();
                equipment.Init(new EquipmentData(id, new EstateType { id = id, itemType = type }, room, 80));
                return equipment;
            }
            var room = new JuiceBarRoom(Fake<IRoomSetupDataInfo>.With((name, args) => null), new RoomData { expandLevel = 1 });
            var pieces = new Dictionary<int, Equipment>
            {
                [0] = Piece(0, EstateType.Subtype.ActiveDecor, RoomType.JuiceBar),
                [1] = Piece(1, EstateType.Subtype.Decor, RoomType.JuiceBar),
                [2] = Piece(2, EstateType.Subtype.Training, RoomType.Club),
            };
            var logic = new LogicJuiceBar
            {
                RoomManager = Fake<IRoomManager>.With((name, args) => name == nameof(IRoomManager.Get) ? room : null),
                EquipmentManager = Fake<IEquipmentManager>.With((name, args) => name == "get_" + nameof(IEquipmentManager.Equipments) ? pieces : null),
            };
            typeof(LogicJuiceBar).GetField("roomName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(logic, "JuiceBar");

            Assert.Equal(1, logic.GetMaxClientsCount());
        }
    }
}

// The player's state as the running game holds it, printed when a run ends (--report), so that a job's
// result can be seen from the start: level, experience, currencies and further lines of the game's logic.
using System.IO;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using strange.extensions.context.impl;

namespace MyGym.Start
{
    /// <summary>
    /// Reads the running game's state at the end of a run and writes it to the log as lines that
    /// begin with "[Report]". It only reads: nothing in the game is changed. The sections run in a
    /// fixed order, so the output lines always come in that order.
    /// </summary>
    internal static class Report
    {
        /// <summary>
        /// The logic objects come from the context's injection binder, and the view objects come
        /// from the scene or from GUIRoot. The method stops early with one line when there is no
        /// context or no launched save, so a reader can tell those two cases apart.
        /// </summary>
        public static void Print(TextWriter log)
        {
            // Only an MVCSContext carries the injection binder used below, so a root with any
            // other kind of context is reported the same way as no root at all.
            var root = UnityEngine.Object.FindObjectOfType<GameModeRoot>();
            if (root == null || !(root.context is MVCSContext context))
            {
                log.WriteLine("[Report] no game context");
                return;
            }
            // Every logic object below is asked from this one binder, so each one is the running
            // mode's own instance.
            var binder = context.injectionBinder;
            // Only what the running mode holds: nothing before a save has launched (e.g. while the save conflict is asked),
            // and no part of the own gym while another one is visited.
            var game = binder.GetInstance<GalraLio.MyGym.Logic.Core.Game>();
            // Each section below assumes a launched save. Without this return, they would read a
            // game that has not started.
            if (!game.HasStarted)
            {
                log.WriteLine("[Report] no save launched");
                return;
            }
            var profile = binder.GetInstance<ILogicPlayerProfile>();
            var wallet = binder.GetInstance<IWallet>();
            // Only the Coins and FitBucks amounts are printed; any other currency the wallet holds
            // does not appear.
            log.WriteLine($"[Report] level {profile.level}, experience {profile.experience}, " +
                $"coins {wallet.GetAmountOf(CurrencyType.Coins)}, bucks {wallet.GetAmountOf(CurrencyType.FitBucks)}");
            // Further lines of the jobs' state:
            // the sport club's sportsmen: grade and state
            foreach (var s in binder.GetInstance<GalraLio.MyGym.Logic.Persons.IPersonManager>().GetSportsmen())
            {
                // Each sportsman gets one line: id, sportsman type, then state in brackets.
                log.WriteLine($"[Report] sportsman {s.id} {s.sportsmanType} [{s.state}]");
            }
            // the juicers' orders
            if (binder.GetInstance<GalraLio.MyGym.Logic.Quests.Facade.LogicQuests>().juiceQuests != null)
            {
                // Each quest adds " juicer ID orders ... (stage)", where the objectives are joined
                // by "+" as JuicexAmount. For example, two objectives with amounts 3 and 1 print
                // as "Ax3+Bx1", with each letter standing for that objective's juice value.
                log.WriteLine("[Report] juice quests:" + string.Concat(System.Linq.Enumerable.Select(
                    binder.GetInstance<GalraLio.MyGym.Logic.Quests.Facade.LogicQuests>().juiceQuests.Quests,
                    q => $" juicer {q.JuicerId} orders " +
                        string.Join("+", System.Linq.Enumerable.Select(q.Objectives, o => $"{o.Juice}x{o.Amount}")) +
                        $" ({q.QuestStage})")));
            }
            // the gym's open blocks, the cells they add, and each block's saved floor tiles and painted wall sectors
            {
                // The block list is taken from the club's serialized form, so it shows what a save
                // would hold and not the view. A null walls map is replaced by an empty dictionary
                // and prints "[]". Walls {0:2, 3:1} print as "walls [0=2,3=1];".
                var club = binder.GetInstance<GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager>().Get(GalraLio.MyGym.Data.Room.RoomType.Club);
                log.WriteLine($"[Report] Club blocks {club.Blocks.Count}, {club.SizeInCells} cells:" +
                    string.Concat(System.Linq.Enumerable.Select(club.Serialize().blocks,
                        b => $" {b.coordinates} floor {string.Join(",", b.floorTiles)} walls [" +
                            string.Join(",", System.Linq.Enumerable.Select(b.walls ?? new System.Collections.Generic.Dictionary<int, int>(),
                                w => $"{w.Key}={w.Value}")) +
                            "];")));
            }
            // the repair progress on a friend's equipment while visiting
            {
                // The panel is looked up in the scene, not in the binder, so this line appears
                // only while that panel object exists.
                var fr = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.HUD.Repair.FriendRepairPanelViewModel>();
                if (fr != null)
                {
                    log.WriteLine($"[Report] friend repair panel: equipment {fr.EquipId}, {fr.Percents}%, repaired {fr.Repaired}");
                }
            }
            // the lane quests: each quest's sportsmen done/goal, claimed
            {
                // Lane quests are read only in the main mode; otherwise lq stays null and nothing
                // is printed. Each quest shows "claimed" before "completed", so a quest that is
                // both prints only "claimed".
                var lq = game.IsInMainMode
                    ? binder.GetInstance<GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade.SportLaneQuestLogic>().CurrentLaneQuest
                    : null;
                if (lq != null)
                {
                    log.WriteLine($"[Report] lane quests {lq.State}:" + string.Concat(System.Linq.Enumerable.Select(lq.GetQuestList(),
                        q => $" {q.questTypeId}" +
                            string.Concat(System.Linq.Enumerable.Select(q.Objectives, o => $" {o.sportsmanType} {o.IterationsDone}/{o.IterationsGoal}")) +
                            (q.Claimed ? " claimed" : q.Completed ? " completed" : ""))));
                }
            }
            // trainers, their client slots and the clients' progress
            foreach (var t in binder.GetInstance<GalraLio.MyGym.Logic.Trainers.Facade.LogicTrainers>().Trainers)
            {
                // Each client is printed through its own ToString, followed by its state and its
                // done/goal counts. A trainer with no clients prints nothing after "clients".
                log.WriteLine($"[Report] trainer '{t.name}' level {t.level}, experience {t.expTxt}, clients " +
                    string.Join(", ", System.Linq.Enumerable.Select(t.clients, c => $"{c} {c.state} {c.iterationsDone}/{c.iterationsGoal}")));
            }
            // the agency's buy and sell slots
            {
                var a = binder.GetInstance<GalraLio.MyGym.Logic.SportAgency.Facade.LogicSportAgency>();
                // When the feature can't be used, only the reason's type is printed in place of
                // the slots. Buy slots print type and cost, with "sold" appended. Sell slots get
                // "selling" while they have a timer and "complete" when done.
                log.WriteLine(a.CanUseMyFeature.CanUse
                    ? "[Report] sport agency: buy" +
                        string.Concat(System.Linq.Enumerable.Select(a.slotsBuy, b => $" {b.type} {b.cost.value}{(b.isSold ? " sold" : "")}")) +
                        "; sell" +
                        string.Concat(System.Linq.Enumerable.Select(a.slotsSell,
                            c => $" {c.state} {c.sportsmanType}{(c.timer != null ? " selling" : "")}{(c.complete ? " complete" : "")}"))
                    : $"[Report] sport agency: {a.CanUseMyFeature.Type}");
            }
            // the daily quests and the backpack as the daily quests window shows it
            {
                var dq = binder.GetInstance<GalraLio.MyGym.Logic.Quests.Facade.LogicQuests>().DailyQuests;
                // The window is optional: its backpack progress is appended only when its object
                // is in the scene. The line itself depends only on the daily quests being set.
                var w = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.Windows.Quests.DailyQuestsWindowViewModel>();
                // A null DailyQuests means no daily quests line at all, even if the window is
                // found.
                if (dq != null)
                {
                    log.WriteLine("[Report] daily quests:" +
                        string.Concat(System.Linq.Enumerable.Select(dq.Quests,
                            q => $" {q.DailyQuestType} {q.IterationsDone}/{q.IterationsGoal}{(q.Claimed ? " claimed" : q.Completed ? " completed" : "")}")) +
                        (w != null ? $"; window backpack {w.BackpackProgress}" : ""));
                }
            }
            // the last level-up window's level, unlock cells and reward cells
            {
                // The null-conditional lets a missing GUIRoot instance skip the section, the same
                // as a missing level-up window.
                var lu = GalraLio.MyGym.View.UI.GUIRoot.instance?.levelUp;
                // Cell lists which of six named children of a cell are active, in the array's
                // order. Each name is followed by the text of the first Text found under it, and
                // inactive ones count too (the true argument). A cell with an active "Coins" child
                // showing "100" and an active "icon" without Text gives "Coins 100+icon".
                string Cell(UnityEngine.Transform t) => string.Join("+", System.Linq.Enumerable.Select(
                    System.Linq.Enumerable.Where(new[] { "Expand", "Capacity", "Coins", "Resources", "icon", "WallFloor" },
                        n => t.Find(n) != null && t.Find(n).gameObject.activeSelf),
                    n => n + (t.Find(n).GetComponentInChildren<UnityEngine.UI.Text>(true) is UnityEngine.UI.Text x ? " " + x.text : "")));
                if (lu != null)
                {
                    // Unlocks come from the window's items list. Rewards are the direct children
                    // of its "rewards" child, walked as transforms.
                    log.WriteLine($"[Report] level-up window: level {lu.transform.Find("level").GetComponent<UnityEngine.UI.Text>().text}, unlocks [" +
                        string.Join(", ", System.Linq.Enumerable.Select(lu.items, i => Cell(i.transform))) + "], rewards [" +
                        string.Join(", ", System.Linq.Enumerable.Select(
                            System.Linq.Enumerable.Cast<UnityEngine.Transform>(lu.transform.Find("rewards")), Cell)) + "]");
                }
            }
            // the juice bar's fruit trees as their scene actors show them, and its orders
            {
                // The trees are read from the scene's actors, so the line shows what is displayed.
                // The order count, the slot count and the ready juices come from the logic object.
                var jb = binder.GetInstance<GalraLio.MyGym.Logic.JuiceBar.Facade.LogicJuiceBar>();
                log.WriteLine("[Report] juice bar trees:" +
                    string.Concat(System.Linq.Enumerable.Select(UnityEngine.Object.FindObjectsOfType<GalraLio.MyGym.View.Actors.FruitTreeActor>(),
                        t => $" {t.name} {(t.unlocked ? "unlocked" : "locked")} (level {t.unlockLevel}, fruits {t.numFruits}/{t.maxFruits})")) +
                    $"; juice orders {jb.Orders.Count} of {jb.orderSlotsAvailable} slots, ready {jb.UncollectedJuices.Count}");
            }
            // the daily bonus calendar and the rank achievements
            if (game.IsInMainMode)
            {
                // Only the main mode reads the daily bonus and rank achievements.
                var q = binder.GetInstance<GalraLio.MyGym.Logic.Quests.Facade.LogicQuests>().DailyBonus;
                var ra = binder.GetInstance<GalraLio.MyGym.Logic.Achievements.Facade.LogicRankAchievements>();
                // currentDay is printed plus one, so index 0 shows as "day 1". With 5 tasks of
                // which 2 are claimed, the end reads "2 of 5 claimed".
                log.WriteLine($"[Report] daily bonus: day {q.currentDay + 1}, claimed today {q.accepedByUser}; " +
                    $"rank achievements: {System.Linq.Enumerable.Count(ra.tasks, t => t.claimed)} of {ra.tasks.Count} claimed");
            }
            // the ads network's fill
            {
                var ads = binder.GetInstance<GalraLio.MyGym.Logic.Shop.Facade.LogicAdvertisements>();
                // Both availability checks use this one placement string, the TV box
                // rewarded-video placement from the data tables.
                var tv = GalraLio.MyGym.Data.DataTables.instance.RewardedVideosPlacements.TvBox.PlacementStr;
                log.WriteLine($"[Report] ads: rewarded video {tv} available {ads.IsRewardedVideoAvailable(tv)}, " +
                    $"interstitial available {ads.IsInterstitialAvailable(tv)}");
            }
            // the camera, the global view and the selection
            {
                // The "as" cast gives null for a controller of another type, and the ?. operators
                // then print empty values rather than fail.
                var cam = GalraLio.MyGym.View.CameraHelpers.CameraController.instance as GalraLio.MyGym.View.CameraHelpers.CameraController;
                // The scene's presentation managers are read through their interaction-provider
                // interfaces to get the selection. A missing manager leaves null, which prints as
                // empty.
                var eq = (GalraLio.MyGym.Presentation.Providers.IEquipmentInteractionProvider)UnityEngine.Object
                    .FindObjectOfType<GalraLio.MyGym.Presentation.Facades.PresentationEquipmentManagerBase>();
                var ch = (GalraLio.MyGym.Presentation.Providers.ICharacterInteractionProvider)UnityEngine.Object
                    .FindObjectOfType<GalraLio.MyGym.Presentation.Facades.PresentationCharacterManagerBase>();
                log.WriteLine($"[Report] camera at {cam?.LookAtPoint}, zoom {cam?.CurrentZoomValue}, rotation {cam?.RotationAngle}; " +
                    $"global view {binder.GetInstance<GalraLio.MyGym.View.CameraHelpers.GlobalViewData>().IsGlobalViewEnabled}, " +
                    $"HUD mode {GalraLio.MyGym.View.UI.GUIRoot.instance?.hud?.Mode}; " +
                    $"selected equipment {eq?.selectedEquipmentId}, character {ch?.selectedCharacterId}");
            }
            // the leaderboard page shown
            {
                // The leaderboard line appears only while the window object exists in the scene.
                var lb = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.LeaderboardWindowViewModel>();
                if (lb != null)
                {
                    log.WriteLine($"[Report] leaderboard: from place {lb.FirstPlace}, friends only {lb.IsFriendsOnly}, {lb.AllRecords.Count} records, " +
                        $"my place {lb.MyRecord.PlayerPlace}");
                }
            }
            // the friends window's list (and whether it still shows loading) and all its tabs' players
            {
                // Each row prints the name, or the profile id when the name is null, followed by
                // the player type. "loading" is appended while the window still loads.
                var fw = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.Windows.Friends.FriendsWindowViewModel>();
                if (fw != null)
                {
                    log.WriteLine($"[Report] friends window: tab {fw.CurrentTab}, rows:" +
                        string.Concat(System.Linq.Enumerable.Select(fw.VisibleItems, f => $" {f.Name ?? f.Player.ProfileId} ({f.Player.Type})")) +
                        "; of all:" +
                        string.Concat(System.Linq.Enumerable.Select(fw.AllFriends, f => $" {f.Name ?? f.Player.ProfileId} ({f.Player.Type})")) +
                        (fw.IsLoading ? "; loading" : ""));
                }
            }
            // whose gym is shown
            log.WriteLine(game.IsInMainMode
                ? "[Report] gym: own"
                : $"[Report] gym: visiting {binder.GetInstance<GalraLio.MyGym.Logic.Rooms.GymOwner>().Owner?.ProfileId}");
            // visitors, trainers, sportsmen
            foreach (var p in binder.GetInstance<GalraLio.MyGym.Logic.Persons.IPersonManager>().persons.Values)
            {
                // Only visitors get quest details; every other person prints "-". Each ?. step
                // means a missing quest, objective, data or exercise prints as an empty part, and
                // a missing quest stage prints "none".
                log.WriteLine($"[Report] person {p} in {p.roomType}: quest " +
                    (p is GalraLio.MyGym.Logic.Persons.PersonVisitor v
                        ? $"{v.visitorQuest?.QuestStage.ToString() ?? "none"} wanting {v.visitorQuest?.CurrentObjective?.GetData()?.exercise?.locNameId} " +
                            $"on {v.visitorQuest?.CurrentObjective?.GetData()?.exercise?.equipment?.locNameId}"
                        : "-") +
                    $", exercise {p.workoutExercise?.locNameId}");
            }
            // tutorials and cut scenes
            log.WriteLine("[Report] scenarios running: " +
                string.Join(",", System.Linq.Enumerable.Select(UnityEngine.Object.FindObjectsOfType<GalraLio.MyGym.Logic.Scenarios.Scenario>(), s => s.Id)));
            // careerists
            foreach (var c in binder.GetInstance<GalraLio.MyGym.Persons.IPersonaManager>().GetAll<GalraLio.MyGym.Modules.Career.Persons.Careerist>())
            {
                // Careerists come from the persona manager, which is a different object from the
                // person manager used above. One line is printed per careerist.
                log.WriteLine($"[Report] careerist {c.Person.Name}: level {c.ExpLevel.Level}, experience {c.ExpLevel.Experience}, " +
                    $"energy {c.Energy.Value}/{c.Energy.Maximum}");
            }
            // the Xmas event
            {
                var x = binder.GetInstance<GalraLio.MyGym.Modules.Xmas.XmasTimeline>();
                // The config's start and hard end are printed in yyyy-MM-dd form. The tree handler
                // is shown by its type name, which tells which handler the provider returned.
                log.WriteLine($"[Report] Xmas event {x.Config.StartOfChristmasEvent:yyyy-MM-dd}..{x.Config.HardEndOfEvent:yyyy-MM-dd}: " +
                    $"tree and Santa {x.ItsTimeToShowXmasTreeAndSanta}, quest bonuses {x.ItsTimeToModifyQuestsRewards}, " +
                    $"tree handler {binder.GetInstance<GalraLio.MyGym.Modules.Xmas.Tree.TreeHandlerProvider>().GetHandler().GetType().Name}");
            }
            // the wheel's window type and placement
            log.WriteLine("[Report] wheel of fortune: " +
                GalraLio.MyGym.View.UI.PlayMakerWindowsHelper.ToRealType(GalraLio.MyGym.View.UI.PlayMakerWindowType.WheelOfFortneView).GetType().Name +
                ", video placement " +
                (binder.GetBinding<GalraLio.MyGym.Data.WheelOfFortune>() == null
                    ? "none"
                    : binder.GetInstance<GalraLio.MyGym.Data.WheelOfFortune>().PlacementStr));
            // the juice bar's state
            log.WriteLine($"[Report] juice bar: {binder.GetInstance<GalraLio.MyGym.Logic.JuiceBar.Facade.LogicJuiceBar>().CanUseMyFeature.Type}");
            // the mailbox messages applied
            log.WriteLine("[Report] server messages:" + string.Concat(System.Linq.Enumerable.Select(
                binder.GetInstance<GalraLio.MyGym.Network.Messages.Messaging>().Queue?.Messages ??
                    new System.Collections.Generic.List<GalraLio.MyGym.Network.Messages.Message>(),
                m => $" {m.GetType().Name} ({m})")));
            // storage contents
            {
                // The header shows total over capacity. Each storable is then printed by its key's
                // type name and its count.
                var storage = binder.GetInstance<GalraLio.MyGym.Logic.Storables.IStorage>();
                log.WriteLine($"[Report] storage {storage.CountTotal}/{storage.Capacity}:" +
                    string.Concat(System.Linq.Enumerable.Select(storage.Storables, s => $" {s.Key.GetType().Name}={s.Value}")));
            }
            // the equipment
            foreach (var e in binder.GetInstance<GalraLio.MyGym.Logic.Estate.Facade.IEquipmentManager>().Equipments.Values)
            {
                // Static equipment is marked with a "static " prefix. Each piece also shows its
                // room, position, state, upgrade tier and health.
                log.WriteLine($"[Report] {(e.isStatic ? "static " : "")}equipment {e.id} {e.estateType.locNameId} in {e.roomName} at {e.placement.Position}: " +
                    $"{e.state}, tier {e.upgradeLevel}, hp {e.health}");
            }
            // the gym's style
            {
                var capacity = binder.GetInstance<GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager>().RoomCapacity;
                // The style level is derived from the club's total style points by the same
                // capacity object, so both numbers come from one source.
                var style = capacity.GetTotalStylePoints(GalraLio.MyGym.Data.Room.RoomType.Club);
                log.WriteLine($"[Report] Club style {style} points, style level {capacity.GetStyleLevel(style)}");
            }
            // the HUD's style bar
            {
                // The HUD bar is read from its "level" and "representation" texts, so it shows
                // what the player sees, which can be set beside the logic's style line above.
                var bar = GalraLio.MyGym.View.UI.GUIRoot.instance?.hud?.transform.Find("style");
                if (bar != null)
                {
                    log.WriteLine($"[Report] HUD style bar: level {bar.Find("level").GetComponent<UnityEngine.UI.Text>().text}, " +
                        $"points {bar.Find("representation").GetComponent<UnityEngine.UI.Text>().text}");
                }
            }
            // rooms
            foreach (var r in binder.GetInstance<GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager>().AllRooms)
            {
                // One line is printed per room, with its expand level and current size.
                log.WriteLine($"[Report] room {r.Name}: expand level {r.ExpandLevel}, size {r.CurrentSize}");
            }
            // The legal text pop-up shown over the settings or the terms window: its title and the length of its text
            foreach (var legal in UnityEngine.Object.FindObjectsOfType<GalraLio.MyGym.Core.Legal.Views.LegalTextPopUpViewModel>())
            {
                // A pop-up counts as shown only while its CanvasGroup alpha is above zero; hidden
                // pop-ups stay in the scene and are skipped here.
                if (legal.GetComponent<UnityEngine.CanvasGroup>().alpha > 0f)
                {
                    log.WriteLine($"[Report] legal text shown: '{legal.Title}', {legal.Text.Length} characters");
                }
            }
        }
    }
}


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
    internal static class Report
    {
        public static void Print(TextWriter log)
        {
            var root = UnityEngine.Object.FindObjectOfType<GameModeRoot>();
            if (root == null || !(root.context is MVCSContext context)) { log.WriteLine("[Report] no game context"); return; }
            var binder = context.injectionBinder;
            var profile = binder.GetInstance<ILogicPlayerProfile>();
            var wallet = binder.GetInstance<IWallet>();
            log.WriteLine($"[Report] level {profile.level}, experience {profile.experience}, coins {wallet.GetAmountOf(CurrencyType.Coins)}, bucks {wallet.GetAmountOf(CurrencyType.FitBucks)}");
            // Further lines of the jobs' state:
            { var jb = binder.GetInstance<GalraLio.MyGym.Logic.JuiceBar.Facade.LogicJuiceBar>(); log.WriteLine("[Report] juice bar trees:" + string.Concat(System.Linq.Enumerable.Select(UnityEngine.Object.FindObjectsOfType<GalraLio.MyGym.View.Actors.FruitTreeActor>(), t => $" {t.name} {(t.unlocked ? "unlocked" : "locked")} (level {t.unlockLevel}, fruits {t.numFruits}/{t.maxFruits})")) + $"; juice orders {jb.Orders.Count} of {jb.orderSlotsAvailable} slots, ready {jb.UncollectedJuices.Count}"); } // the juice bar's fruit trees as their scene actors show them, and its orders (job 23)
            { var q = binder.GetInstance<GalraLio.MyGym.Logic.Quests.Facade.LogicQuests>().DailyBonus; var ra = binder.GetInstance<GalraLio.MyGym.Logic.Achievements.Facade.LogicRankAchievements>(); log.WriteLine($"[Report] daily bonus: day {q.currentDay + 1}, claimed today {q.accepedByUser}; rank achievements: {System.Linq.Enumerable.Count(ra.tasks, t => t.claimed)} of {ra.tasks.Count} claimed"); } // the daily bonus calendar and the rank achievements (jobs 20, 32)
            { var ads = binder.GetInstance<GalraLio.MyGym.Logic.Shop.Facade.LogicAdvertisements>(); var tv = GalraLio.MyGym.Data.DataTables.instance.RewardedVideosPlacements.TvBox.PlacementStr; log.WriteLine($"[Report] ads: rewarded video {tv} available {ads.IsRewardedVideoAvailable(tv)}, interstitial available {ads.IsInterstitialAvailable(tv)}"); } // the ads network's fill (job 38)
            { var cam = GalraLio.MyGym.View.CameraHelpers.CameraController.instance as GalraLio.MyGym.View.CameraHelpers.CameraController; var eq = (GalraLio.MyGym.Presentation.Providers.IEquipmentInteractionProvider)UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.Presentation.Facades.PresentationEquipmentManagerBase>(); var ch = (GalraLio.MyGym.Presentation.Providers.ICharacterInteractionProvider)UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.Presentation.Facades.PresentationCharacterManagerBase>(); log.WriteLine($"[Report] camera at {cam?.LookAtPoint}, zoom {cam?.CurrentZoomValue}, rotation {cam?.RotationAngle}; global view {binder.GetInstance<GalraLio.MyGym.View.CameraHelpers.GlobalViewData>().IsGlobalViewEnabled}, HUD mode {GalraLio.MyGym.View.UI.GUIRoot.instance?.hud?.Mode}; selected equipment {eq?.selectedEquipmentId}, character {ch?.selectedCharacterId}"); } // the camera, the global view and the selection (job 31)
            { var lb = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.LeaderboardWindowViewModel>(); if (lb != null) log.WriteLine($"[Report] leaderboard: from place {lb.FirstPlace}, friends only {lb.IsFriendsOnly}, {lb.AllRecords.Count} records, my place {lb.MyRecord.PlayerPlace}"); } // the leaderboard page shown (job 45)
            { var fw = UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.Windows.Friends.FriendsWindowViewModel>(); if (fw != null) log.WriteLine($"[Report] friends window: tab {fw.CurrentTab}, rows:" + string.Concat(System.Linq.Enumerable.Select(fw.VisibleItems, f => $" {f.Name ?? f.Player.ProfileId} ({f.Player.Type})")) + "; of all:" + string.Concat(System.Linq.Enumerable.Select(fw.AllFriends, f => $" {f.Name ?? f.Player.ProfileId} ({f.Player.Type})"))); } // the friends window's list and all its tabs' players (job 42)
            log.WriteLine(binder.GetInstance<GalraLio.MyGym.Logic.Core.Game>().IsInMainMode ? "[Report] gym: own" : $"[Report] gym: visiting {binder.GetInstance<GalraLio.MyGym.Logic.Rooms.GymOwner>().Owner?.ProfileId}"); // whose gym is shown (job 43)
            foreach (var p in binder.GetInstance<GalraLio.MyGym.Logic.Persons.IPersonManager>().persons.Values) log.WriteLine($"[Report] person {p} in {p.roomType}: quest {(p is GalraLio.MyGym.Logic.Persons.PersonVisitor v ? $"{v.visitorQuest?.QuestStage.ToString() ?? "none"} wanting {v.visitorQuest?.CurrentObjective?.GetData()?.exercise?.locNameId} on {v.visitorQuest?.CurrentObjective?.GetData()?.exercise?.equipment?.locNameId}" : "-")}, exercise {p.workoutExercise?.locNameId}"); // visitors, trainers, sportsmen (jobs 17, 24, 25, 27)
            log.WriteLine("[Report] scenarios running: " + string.Join(",", System.Linq.Enumerable.Select(UnityEngine.Object.FindObjectsOfType<GalraLio.MyGym.Logic.Scenarios.Scenario>(), s => s.Id))); // tutorials and cut scenes (job 33)
            foreach (var c in binder.GetInstance<GalraLio.MyGym.Persons.IPersonaManager>().GetAll<GalraLio.MyGym.Modules.Career.Persons.Careerist>()) log.WriteLine($"[Report] careerist {c.Person.Name}: level {c.ExpLevel.Level}, experience {c.ExpLevel.Experience}, energy {c.Energy.Value}/{c.Energy.Maximum}"); // careerists (jobs 46, 54)
            { var x = binder.GetInstance<GalraLio.MyGym.Modules.Xmas.XmasTimeline>(); log.WriteLine($"[Report] Xmas event {x.Config.StartOfChristmasEvent:yyyy-MM-dd}..{x.Config.HardEndOfEvent:yyyy-MM-dd}: tree and Santa {x.ItsTimeToShowXmasTreeAndSanta}, quest bonuses {x.ItsTimeToModifyQuestsRewards}, tree handler {binder.GetInstance<GalraLio.MyGym.Modules.Xmas.Tree.TreeHandlerProvider>().GetHandler().GetType().Name}"); } // the Xmas event (job 47)
            log.WriteLine($"[Report] wheel of fortune: {GalraLio.MyGym.View.UI.PlayMakerWindowsHelper.ToRealType(GalraLio.MyGym.View.UI.PlayMakerWindowType.WheelOfFortneView).GetType().Name}, video placement {(binder.GetBinding<GalraLio.MyGym.Data.WheelOfFortune>() == null ? "none" : binder.GetInstance<GalraLio.MyGym.Data.WheelOfFortune>().PlacementStr)}"); // the wheel's window type and placement (job 48)
            log.WriteLine($"[Report] juice bar: {binder.GetInstance<GalraLio.MyGym.Logic.JuiceBar.Facade.LogicJuiceBar>().CanUseMyFeature.Type}"); // the juice bar's state (job 23)
            log.WriteLine("[Report] server messages:" + string.Concat(System.Linq.Enumerable.Select(binder.GetInstance<GalraLio.MyGym.Network.Messages.Messaging>().Queue?.Messages ?? new System.Collections.Generic.List<GalraLio.MyGym.Network.Messages.Message>(), m => $" {m.GetType().Name} ({m})"))); // the mailbox messages applied (job 44)
            { var storage = binder.GetInstance<GalraLio.MyGym.Logic.Storables.IStorage>(); log.WriteLine($"[Report] storage {storage.CountTotal}/{storage.Capacity}:" + string.Concat(System.Linq.Enumerable.Select(storage.Storables, s => $" {s.Key.GetType().Name}={s.Value}"))); } // storage contents (jobs 13, 30)
            foreach (var e in binder.GetInstance<GalraLio.MyGym.Logic.Estate.Facade.IEquipmentManager>().Equipments.Values) log.WriteLine($"[Report] {(e.isStatic ? "static " : "")}equipment {e.id} {e.estateType.locNameId} in {e.roomName} at {e.placement.Position}: {e.state}, tier {e.upgradeLevel}, hp {e.health}"); // the equipment (jobs 11-16)
            { var capacity = binder.GetInstance<GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager>().RoomCapacity; var style = capacity.GetTotalStylePoints(GalraLio.MyGym.Data.Room.RoomType.Club); log.WriteLine($"[Report] Club style {style} points, style level {capacity.GetStyleLevel(style)}"); } // the gym's style (jobs 14, 29)
            { var bar = GalraLio.MyGym.View.UI.GUIRoot.instance?.hud?.transform.Find("style"); if (bar != null) log.WriteLine($"[Report] HUD style bar: level {bar.Find("level").GetComponent<UnityEngine.UI.Text>().text}, points {bar.Find("representation").GetComponent<UnityEngine.UI.Text>().text}"); } // the HUD's style bar (job 29)
            foreach (var r in binder.GetInstance<GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager>().AllRooms) log.WriteLine($"[Report] room {r.Name}: expand level {r.ExpandLevel}, size {r.CurrentSize}"); // rooms (job 28)
        }
    }
}

using System.Text.RegularExpressions;
using Xunit;

namespace MyGym.Tests.Persons
{
    /// <summary>
    /// The persons' jobs run from the program's start, as the player plays them (see GameRun).
    /// </summary>
    public class PersonsJobsTests
    {
        /// <summary>
        /// A visitor comes with a quest from the tables; the player buys the equipment it
        /// wants (shop order: treadmill, bench, dumbbells), confirms the assembly, taps the visitor and
        /// the equipment and its exercise; after the exercise's time the visitor's tap pays coins and
        /// experience and it leaves.
        /// </summary>
        [Fact]
        public void VisitorTrainsOnBoughtEquipmentAndPaysWhenCollected()
        {
            using var game = new GameRun();
            var first = game.Run("--frames 900 --click " + GameRun.AcceptLegal);
            var wanted = Regex.Match(first, @"\[Report\] person PersonVisitor \d+ '.*' \[\w+\] in Club: quest New wanting \w+ on (\w+)");
            Assert.True(wanted.Success, first);
            var item = System.Array.IndexOf(new[] { "equipTreadmill", "equipBench", "equipDumbbells" }, wanted.Groups[1].Value);
            Assert.True(item >= 0, first);

            var bought = game.Run($"--frames 4000 --click 600:shop,650:btnEquipment,700:item{item}/btnBuy,750:placementConfirm,2000:btnAction,2400:btnAction,2800:btnAction,3200:btnAction,3600:btnAction,3900:btnAction");
            var equipment = Regex.Match(bought, @"\[Report\] equipment (\d+) " + wanted.Groups[1].Value + " in Club at [^:]+:[^:]+: Idle");
            Assert.True(equipment.Success, bought);

            var trained = game.Run($"--frames 3900 --click \"600:btnVisitorIcon,650:E:{equipment.Groups[1].Value} {wanted.Groups[1].Value},700:exerciseSelector/Exercise1/Button,2600:btnVisitorIcon,3000:btnVisitorIcon,3400:btnVisitorIcon,3800:btnVisitorIcon\"");
            Assert.Contains(">>> VisitorQuestsManager.OnQuestCompleted", trained);
            var coins = Regex.Match(bought, @"\[Report\] level 1, experience 0, coins (\d+)");
            Assert.True(coins.Success, bought);
            var paid = Regex.Match(trained, @"\[Report\] level \d+, experience (\d+), coins (\d+)");
            Assert.True(paid.Success && int.Parse(paid.Groups[1].Value) > 0 && int.Parse(paid.Groups[2].Value) > int.Parse(coins.Groups[1].Value), trained);
        }

        /// <summary>
        /// The trainers' HUD button opens the roster and its hire slot
        /// pays the first trainer's price; the trainer arrives through the NewTrainer cut scene, whose step runs
        /// the legacy new-trainer sequence: the trainer is created outside (room Unknown, the club), walks in
        /// and the sequence ends. Then the visitor's panel assigns the visitor to the trainer as a client; with the
        /// client's equipment bought, the trainer trains the client while the app is closed.
        /// </summary>
        [Fact]
        public void TrainersRosterHiresAndTheTrainerTrainsItsClientOffline()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 1700 --click " + GameRun.AcceptLegal +
                ",900:HUD/trainers,1000:item/btnHire,1500:btnVisitorIcon,1550:btnAssignTrainer,1600:item/btnAssign");
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.Trainers", log);
            Assert.Contains("Added save blocker TrainerSequence", log);
            Assert.Contains("[Report] level 1, experience 0, coins 0,", log);
            Assert.Contains("[Tutorial] Starting Sequence TutorSequenceNewTrainer!", log);
            Assert.Contains("[Tutorial] Sequence TutorSequenceNewTrainer finished!", log);
            Assert.DoesNotContain("Failed to create character", log);
            Assert.Matches(@"\[Report\] person PersonTrainer 1 'Trainer 0' \[(Idle|Refused)\] in Club", log); // refused: no equipment for the client yet
            Assert.Matches(@"\[Report\] person PersonTrainerClient 0 '[^']+' \[\w+\] in Club", log);
            Assert.Matches(@"\[Report\] trainer 'Trainer 0' level 1, experience 0/50, clients 0 \([^)]+\) InProgress 0/\d", log);

            // The client's equipment bought (the missing coins paid with bucks) and its assembly confirmed; then the
            // app stays closed for an hour (the save's time moved back) and starts offline: the trainer trained the
            // client meanwhile.
            var wanted = Regex.Match(log, @"\[Report\] person PersonTrainerClient 0 '[^']+' \[\w+\] in Club: quest New wanting \w+ on (\w+)");
            var item = System.Array.IndexOf(new[] { "equipTreadmill", "equipBench", "equipDumbbells" }, wanted.Groups[1].Value);
            Assert.True(item >= 0, log);
            // The refused trainer's icon offers the equipment in the shop; bought in a run that lasts its assembly (10 or
            // 15 s), confirmed at the next start, ending before the trainer comes.
            var offered = game.Run($"--frames 3900 --click 650:btnTrainerIcon,700:ModalDialogWindow(Clone)/btnConfirm,750:item{item}/btnBuy,800:placementConfirm,850:ConfirmWithBucks/btnConfirm");
            Assert.Contains("Showing GalraLio.MyGym.View.UI.WindowTypes.XShop", offered);
            Assert.Matches(@"\[Report\] equipment \d+ " + wanted.Groups[1].Value + " in Club at [^:]+:[^:]+: Assembl", offered);
            var bought = game.Run("--frames 760 --click 650:btnAction,700:btnAction,750:btnAction");
            Assert.Matches(@"\[Report\] equipment \d+ " + wanted.Groups[1].Value + " in Club at [^:]+:[^:]+: Idle", bought);
            game.EditSave(save => save["header"]["saveDate"] = System.DateTime.UtcNow.AddHours(-1));
            var later = game.Run("--server http://127.0.0.1:1 --frames 900 --click 300:ModalConfirmWindow/btnConfirm");
            Assert.Contains("Offline trainer is trying to simulate", later);
            Assert.Matches(@"\[Report\] trainer 'Trainer 0' level 1, experience 0/50, clients 0 \([^)]+\) Done 1/1", later);
            Assert.Matches(@"\[Report\] person PersonTrainerClient 0 '[^']+' \[\w+\] in Club: quest Completed", later);
        }
    }
}

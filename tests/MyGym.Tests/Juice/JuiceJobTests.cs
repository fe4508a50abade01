using Newtonsoft.Json.Linq;
using Xunit;

namespace MyGym.Tests.Juice
{
    /// <summary>
    /// The juice bar from the program's start (see GameRun).
    /// </summary>
    public class JuiceJobTests
    {
        /// <summary>A first run's save raised as a long-played one would be (the game's own packer): level 3, the
        /// tutorials done, the juice bar room built, coins and bucks earned, an apple and a banana juice stored.</summary>
        private static void Raise(GameRun game)
        {
            game.EditSave(save =>
            {
                save["PlayerProfile"]["data"]["level"] = 3;
                save["TutorialSave"]["finishedTutorials"] = new JArray(GameRun.Tutorials);
                save["Rooms"]["roomsData"]["JuiceBar"] = JObject.Parse("{\"currentSize\":{\"x\":10,\"y\":10},\"blocks\":[],\"expandLevel\":1,\"expandUnlockTimer\":null}");
                save["Storage"]["resources"] = JObject.Parse("{\"Juice_01\":1,\"Juice_02\":1}");
                foreach (var account in save["Wallet"]["accounts"])
                {
                    if ((string)account["currency"] == "Coins") account["amount"] = 1000;
                    if ((string)account["currency"] == "FitBucks") account["amount"] = 25;
                }
            });
        }

        /// <summary>
        /// The juice bar's presenter starts with the scene's fruit trees: at the game's start the logic hands each
        /// tree its state (locked, its unlock level, its fruit), which the tree actors show. On a level-3 save a juicer
        /// comes to the bar's stool and orders a stored juice (apple or banana, at random); its question icon (the
        /// first character icon once the saved Club visitor's, tapped first, is selected) selects it, the order dragged
        /// onto it serves the juice, and once drunk its gold icon (reached by selecting the visitor whose icon comes
        /// first) claims the reward in coins and experience.
        /// Meanwhile the trees' unlock icons unlock the apple and banana trees (100 and 200 coins), the apple tree's
        /// fruit icons collect their 5 apples and 5 bananas, the apple recipe dragged onto the orders makes a juice (2 apples),
        /// its order's button claims the juice into the storage, the banana recipe (a clone of the first card) makes one
        /// (2 bananas), and the third order slot is bought (15 bucks).
        /// </summary>
        [Fact]
        public void JuiceBarPresenterStartsWithTheFruitTrees()
        {
            using var game = new GameRun();
            var log = game.Run("--frames 850 --click " + GameRun.AcceptLegal);
            Assert.DoesNotContain("PresentationJuiceBarGame.Start()", log);
            Assert.Contains("[Report] juice bar trees: treeApple locked (level 3, fruits 0/5) treeBanana locked (level 3, fruits 0/5)"
                + " treeOrange locked (level 4, fruits 0/4); juice orders 0 of 2 slots, ready 0", log);

            Raise(game);
            log = game.Run("--frames 2900 --click 132:btnVisitorIcon,150:btnVisitorIcon,600:btnFruitTree,650:ConfirmWnd/btnConfirm,700:btnFruitTree,"
                + "750:ConfirmWnd/btnConfirm,800:btnFruitTree,830:btnFruitTree,850:juiceBarCity,1550:order1/btn,1600:order1(Clone)/btnUnlock,"
                + "2700:btnVisitorIcon,2750:btnVisitorIcon,2800:btnVisitorIcon --press 200:JuicerOrderIcon(Clone)/drag,900:recipe1/icon,920:Recipe2/icon"
                + " --release 210:JuicerOrderIcon(Clone)/drop,910:orders/drop,930:orders/drop");
            Assert.Contains("[DevToDev] event Start Exercise (Equipment Name=juiceBarStool, Exercise Name=exWaitJuice)", log);
            Assert.Contains("[DevToDev] event Switch Exercise (Exercise Name=exDrinkJuice)", log);
            Assert.Contains("[DevToDev] event Juicer Quest (Level=3, Reward Coins amount=", log);
            Assert.Contains("[DevToDev] event Collect Fruit (Level=3, Fruit Name=GalraLio.MyGym.Logic.JuiceBar.Apple, Amount=5)", log);
            Assert.Contains("[DevToDev] event Make Juice (Level=3, Juice Name=juiceApple)", log);
            Assert.Contains("[DevToDev] event Make Juice (Level=3, Juice Name=juiceBanana)", log);
            Assert.Matches(@"\[Report\] level 3, experience (5, coins 730|6, coins 740), bucks 10", log);
            Assert.Contains("[Report] juice bar trees: treeApple unlocked (level 3, fruits 0/5) treeBanana unlocked (level 3, fruits 0/5)", log);
            Assert.Contains("juice orders 1 of 3 slots", log);
            Assert.Matches(@"\[Report\] storage 8/50: .* Apple=3 Banana=3", log);
        }

        /// <summary>A juicer saved waiting on the stool goes on with its exercise after a restart: selected by
        /// tapping it, it is served the order dragged onto it and drinks.</summary>
        [Fact]
        public void JuicerSavedOnTheStoolIsServedAfterARestart()
        {
            using var game = new GameRun();
            game.Run("--frames 850 --click " + GameRun.AcceptLegal);
            Raise(game);
            var juicer = System.Text.RegularExpressions.Regex.Match(game.Run("--frames 400"), @"person PersonJuicer (\d+) '([^']+)' \[Workout\]");
            Assert.True(juicer.Success);

            var log = game.Run($"--frames 300 --click \"150:C:{juicer.Groups[1]} {juicer.Groups[2]}\" --press 200:JuicerOrderIcon(Clone)/drag"
                + " --release 210:JuicerOrderIcon(Clone)/drop");
            Assert.DoesNotContain("juicer can't drink", log);
            Assert.Contains("[DevToDev] event Switch Exercise (Exercise Name=exDrinkJuice)", log);
            Assert.Matches(@"\[Report\] storage 1/50: (AppleJuice|BananaJuice)=1\r?\n", log);
        }
    }
}

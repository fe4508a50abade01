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
        }
    }
}

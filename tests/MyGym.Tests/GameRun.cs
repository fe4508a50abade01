using System;
using System.Diagnostics;
using System.IO;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GameServer;
using Newtonsoft.Json.Linq;

namespace MyGym.Tests
{
    /// <summary>
    /// Runs the game as the start program does, in its own process, against an in-process game-server
    /// stand-in on a free loopback port; the first run of a data folder accepts the terms and the consent
    /// (frames 650 and 750). Returns the game's log.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public const string AcceptLegal = "650:btnAccept,750:btnAccept";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "mygym-run-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        private StandInServer server;

        public GameRun()
        {
            Port = Loopback.FreePort();
            server = new StandInServer(Port, Path.Combine(Root, "server"));
            server.Start();
        }

        public string Client => Path.Combine(Root, "client");

        /// <summary>The tutorials a long-played save has done (their ids in Logic/Scenarios/Tutorial and the career's Tutorials).</summary>
        public static readonly string[] Tutorials =
        {
            "TutorBuyEquipQuest", "SecondVisitorTutorialSequence", "FourthLevelExercisesTutorial", "TutorBuyDecorQuest", "TutorSequenceFriends",
            "TutorSequenceSportClubUnlock", "TutorSequenceJuiceBar", "TutorSequenceTrainersUnlock", "TutorSequenceSportClubOpen", "LinaGymTutorialSequence",
            "TutorSequenceVisitorQuest", "TutorSportAgencyQuest", "TutorSquenceExpand", "TutorDailyQuests", "TutorSequenceJuiceBarOpen", "ThirdLevelExercisesTutorial",
            "TutorSkipLegExtension", "CareeristFirstComeTutorial", "CareerTrainingTutorial", "CareerMiniGameTutorial", "CustomTrainingTutorial",
        };

        /// <summary>Raises the returning player's device save as a longer play would have it: unpacked with the
        /// game's own packer, edited, packed again; returns the packed bytes.</summary>
        public byte[] EditSave(Action<JObject> edit)
        {
            var file = Path.Combine(Client, "persistent", "savegame.dat");
            var packer = new SavePacker();
            var save = packer.Unpack(File.ReadAllBytes(file));
            edit(save);
            var bytes = packer.Pack(save);
            File.WriteAllBytes(file, bytes);
            return bytes;
        }

        /// <summary>Runs the start program with the given arguments (frames, clicks, keys...) and --report; a
        /// client folder other than Client runs another player against the same server.</summary>
        public string Run(string args, string client = null)
        {
            var start = typeof(MyGym.Start.Program).Assembly.Location;
            var info = new ProcessStartInfo("dotnet", $"\"{start}\" --data \"{client ?? Client}\" --server http://127.0.0.1:{Port} --report {args}")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using var process = Process.Start(info);
            var log = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return log;
        }

        /// <summary>Stops the server stand-in, lets the test edit the files it keeps (as an operator would, e.g. a
        /// message put in a player's mailbox), and starts it again on the same port.</summary>
        public void RestartServer(Action<string> edit)
        {
            server.Dispose();
            edit(Path.Combine(Root, "server"));
            server = new StandInServer(Port, Path.Combine(Root, "server"));
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }
    }
}

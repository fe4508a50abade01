/*
 * Builds save models holding only a profile component. One test round-trips a save through the
 * local save worker and the pipeline of packer, converter and parser. The other runs the automatic
 * conflict solver on a device save against an older server save. The round trip points
 * Application.persistentDataPath at a fresh temporary directory, so the local write lands there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using GalraLio.MyGym.Logic.Core.Saves.Converters;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using Xunit;

namespace MyGym.Tests.Saves
{
    public class SaveTests
    {
        /// <summary>
        /// Level is fixed at 4; only the save time and the experience vary, and those are what the
        /// tests compare.
        /// </summary>
        private static SaveModel Save(DateTime savedAt, int experience)
        {
            var profile = new ProfileSaveModel { data = new PlayerProfileData { experience = experience, level = 4 } };
            return new SaveModel(new SerializationHeader(savedAt), new List<IComponentSave> { profile });
        }

        [Fact]
        public async Task SaveWrittenLocallyIsReadBackTheSame()
        {
            // A unique directory per run keeps the write from meeting a file left by an earlier
            // run.
            UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "mygym-tests", Guid.NewGuid().ToString("N"));
            var parser = new SaveParser();
            var packer = new SavePacker();
            var worker = new LocalSaveWorker();
            var json = parser.ToJson(Save(new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc), 1234));

            // Written under the key client, the same key read back below.
            Assert.True(await worker.Write("client", packer.Pack(json)));
            var pipeline = new SavePipeline { SavePacker = packer, SaveConverter = new SaveConverter(), SaveParser = parser };
            var read = await pipeline.GetSaveModelAsync(worker, "client");

            Assert.False(read.HasErrors);
            // Comparing the re-serialized JSON checks that every field survived, not just the
            // experience.
            Assert.Equal(json.ToString(), parser.ToJson(read.SaveModel).ToString());
            Assert.Equal(1234, read.SaveModel.Meta().Exp);
        }

        [Fact]
        public void NewerDeviceSaveWinsOverOlderServerSaveWithLessExperience()
        {
            // The device save is a day newer and has 500 experience against the server's 300, so
            // both time and progress favour it.
            var device = new LocalSaveData(Save(DateTime.UtcNow, 500));
            var server = new RemoteSaveData(Save(DateTime.UtcNow.AddDays(-1), 300));

            var result = new AutoConflictSolver { DebugSettings = new DebugSettings() }.Solve(device, server);

            Assert.Equal(ConflictSolveStatus.Solved, result.Status);
            // Same, not Equal: the solver must return the device instance itself.
            Assert.Same(device, result.Result);
        }
    }
}

/*
 * Loads the shipped table files from the repository's Resources folder through the same chain the
 * game wires: a primary and a local fetcher, a backed-up applier, the CSV parser and
 * post-processors. It then checks that the filled tables are linked: exercises to their equipment,
 * experience levels to player levels, prices to currencies. Resources.Root is static state, so it
 * is cleared in finally even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using GalraLio.MyGym.Core.Custom.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Data
{
    public class DataTablesTests
    {
        [Fact]
        public void ShippedTablesFillDataTablesWithLinkedExercisesAndLevels()
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "MyGym.sln"))) root = root.Parent;
            Resources.Root = Path.Combine(root.FullName, "002_GalraLioMyGym", "Resources");
            Storable.StorablesFactory = new StorablesFactory();
            try
            {
                // Wired as AppContext.BindRemoteConfiguration does with remote configs on: the remote
                // service answers no values, so every table falls back to the local copy.
                var primary = new ConfigFetcher { ServiceWrapper = new FirebaseRemoteConfigWrapper() };
                var local = new ConfigFetcher { ServiceWrapper = new ResourcesConfigWrapper() };
                // Both fetchers are started before either is waited on, so the two fetches can run
                // at the same time.
                primary.StartFetching();
                local.StartFetching();
                primary.Wait();
                local.Wait();
                var filler = new ConfigTypeFiller
                {
                    FillerFactory = new ConfigPropertyFillerFactory
                    {
                        ConfigApplier = new BackedUpConfigApplier { Primary = primary, Secondary = local },
                        Parser = new Parser(),
                    },
                    PostProcessorsFactory = new PostProcessorsFactory(),
                };
                var tables = new DataTables();

                filler.Fill(tables);

                // Entry 1 of estateTypes is taken as the treadmill; its exercises 1 to 3 must each
                // point back to this same object as their equipment.
                var treadmill = tables.estateTypes[1];
                Assert.Equal(new[] { 1, 2, 3 }, treadmill.exercises.Select(e => e.id).ToArray());
                Assert.All(treadmill.exercises, e => Assert.Same(treadmill, e.equipment));
                Assert.Equal(TimeSpan.FromSeconds(10), tables.exercises[1].duration);
                Assert.Equal(100, treadmill.price.Currencies.Single(c => c.Type == CurrencyType.Coins).Amount);
                // experienceLevels must hold the playerLevels' exp values in the same order; level
                // 1's is 30.
                Assert.Equal(tables.playerLevels.Select(l => l.exp).ToArray(), tables.experienceLevels);
                Assert.Equal(30, tables.experienceLevels[1]);
                Assert.All(tables.dailyBonusDays, d => Assert.NotEmpty(d.boxes));
            }
            finally
            {
                Resources.Root = null;
            }
        }
    }
}

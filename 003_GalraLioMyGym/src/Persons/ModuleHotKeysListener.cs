/*
 * Polls the keyboard every frame and fires test actions through injected services. Space opens the
 * mini-game result window for the first careerist, with fixed sample results, a small lootbox and
 * 8 XP. Keypad Enter spawns a new careerist. Keypad0 adds experience to the first careerist and
 * fully restores its energy.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.Modules.Career.MiniGames;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;

// ReSharper disable ArrangeTypeMemberModifiers

namespace GalraLio.MyGym.Persons
{
    using View = strange.extensions.mediation.impl.View;
    public class ModuleHotKeysListener : View
    {
        [Inject]
        public IPersonaSpawner PersonaSpawner { get; set; }

        [Inject]
        public IPersonaManager PersonaManager { get; set; }

        [Inject]
        public ILootboxGenerator LootboxGenerator { get; set; }

        [Inject]
        public StartMiniGame StartMiniGame { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [UsedImplicitly]
        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // First() throws InvalidOperationException when the manager holds no Careerist, so
                // Space and Keypad0 need at least one spawned careerist.
                var careerist = PersonaManager.GetAll<Careerist>().First();
                // The window type and its options travel together in one dispatch. The options
                // carry the careerist, four sample result rows, a freshly created lootbox and the
                // XP amount.
                WindowWithOptionsRequest.Dispatch(new MiniGameResultWindowType(), new MiniGameWindowOptions
                {
                    Careerist = careerist,
                    Results = new List<MiniGameResultRecord>
                    {
                        new MiniGameResultRecord { Place = 1, Name = "Aaab", Result = "0:34" },
                        new MiniGameResultRecord { Place = 2, Name = "Afawfab", Result = "0:33" },
                        new MyMiniGameResultRecord { Place = 3, Name = "wfafwafwfwa", Result = "0:35" },
                        new MiniGameResultRecord { Place = 4, Name = "Aaafawafwab", Result = "0:334" }
                    },
                    Lootbox = LootboxGenerator.Create<SmallLootbox>(false),
                    XpReward = 8
                });
            }
            if (Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                SpawnSportsman();
            }
            if (Input.GetKeyDown(KeyCode.Keypad0))
            {
                var first = PersonaManager.GetAll<Careerist>().First();
                first.ExpLevel.AddExp(25, true);
            }
            // This checks the same key as the block above, so one Keypad0 press both adds 25
            // experience and restores energy.
            if (Input.GetKeyDown(KeyCode.Keypad0))
            {
                var first = PersonaManager.GetAll<Careerist>().First();
                first.Energy.FullRestore();
            }
        }

        private void SpawnSportsman()
        {
            // The spawn location is chosen by zone name, and the generic argument sets the persona
            // type to Careerist.
            PersonaSpawner.SpawnPersonaOfType<Careerist>(new ZoneSpawnOptions { SpawnZoneName = "visitor_lobby" });
        }
    }
}

/*
 * Checks that a mini-game result saved through the save channel outlives the command context that
 * saved it and is offered again by the restore command until the player collects it. The channel's
 * listener runs the save command against one shared Session under the ".mvo" player-prefs key. The
 * restore command is then built from a career center, a persona list, a lootbox generator and a
 * window request whose listener records every window it is asked to open. Calling the collect
 * callback in the window options must clear the key, so a second restore opens nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.Modules.Career;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.MyGym.Modules.Career.MiniGames;
using GalraLio.MyGym.Modules.Career.MiniGames.VO;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using strange.extensions.injector.impl;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Modules
{
    /// <summary>
    /// The rules the add-on modules rest on, through the game's own classes.
    /// </summary>
    public class ModulesRulesTests
    {
        public class Profile : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.Name == "get_level" ? 20 : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }

        /// <summary>
        /// GetAll&lt;T&gt; filters All with OfType, so a query for a base type also returns entries
        /// of derived types such as the careerist added below; GetView always returns null and
        /// RegisterPerson does nothing.
        /// </summary>
        public class Personas : IPersonaManager
        {
            public readonly List<PersonaType> All = new List<PersonaType>();
            public void RegisterPerson(PersonView view) { }
            public PersonView GetView(PersonaType type) => null;
            public List<T> GetAll<T>() where T : PersonaType => All.OfType<T>().ToList();
        }

        [Fact]
        public void UncollectedMiniGameRewardIsShownAgainAfterARestartUntilCollected()
        {
            var session = new Session();
            // Clearing the key first stops a result left by an earlier run from adding a window
            // and breaking the single-window check.
            PlayerPrefs.DeleteKey(".mvo");
            var channel = new SaveMiniGameRewardChannel();
            // As CareerInstaller binds it: the channel runs SaveMiniGameRewardCommand with the VO.
            channel.AddListener(vo => new SaveMiniGameRewardCommand { MiniGameResultVo = vo, Session = session }.Execute());

            // What PlayMiniGameCommand saves before it opens the result window.
            channel.Dispatch(new MiniGameResultVO
            {
                id = 7, place = 2, xp = 40, names = new List<string> { "Ann", "Bob", "Cid" }, EventId = "city-run", Filled = true,
            });

            // After the restart: a new game context with the same careerist and event.
            var careerist = (Careerist) RuntimeHelpers.GetUninitializedObject(typeof(Careerist));
            // GetUninitializedObject creates both objects without running their constructors, so
            // the properties the restore reads are filled by reflection; Id 7 is the same as the
            // saved result's id, and this is the careerist the restored window must point at.
            var persona = (Persona) RuntimeHelpers.GetUninitializedObject(typeof(Persona));
            typeof(Persona).GetProperty(nameof(Persona.Id)).SetValue(persona, 7);
            typeof(Persona).GetProperty(nameof(Persona.Name)).SetValue(persona, "Max");
            typeof(PersonaType).GetProperty(nameof(PersonaType.Person)).SetValue(careerist, persona);
            var personas = new Personas();
            personas.All.Add(careerist);
            // The only event config has the Id "city-run", the same as the saved result's EventId.
            var events = new CareerCenter
            {
                PersonaManager = personas,
                CareerConfig = new CareerConfig
                {
                    Events = new CareerEventConfigList
                    {
                        Items = new List<CareerEventConfig> { new CareerEventConfig { Id = "city-run", CoinsMultiplier = 2, XpMultiplier = 10 } },
                    },
                },
            };
            // The generator gets a fresh binder in which LootboxOpened is bound as a singleton.
            var lootboxBinder = new InjectionBinder();
            lootboxBinder.Bind<LootboxOpened>().ToSingleton();
            var windows = new WindowWithOptionsRequest();
            var shown = new List<(WindowType type, IWindowOptions options)>();
            windows.AddListener((type, options) => shown.Add((type, options)));

            // Each call builds a new command, so each Execute behaves like a fresh start, but
            // every command shares the same session, channel and window request, so `shown`
            // gathers windows from both runs.
            TryRestoreMiniGameRewardCommand Restore() => new TryRestoreMiniGameRewardCommand
            {
                CareerEventProvider = events,
                PersonaManager = personas,
                LootboxGenerator = new LootboxGenerator { Binder = lootboxBinder },
                SaveMiniGameRewardChannel = channel,
                Session = session,
                WindowWithOptionsRequest = windows,
            };

            Restore().Execute();

            // Assert.Single fails unless exactly one window was requested, and it returns that
            // entry for the type checks below.
            var (windowType, windowOptions) = Assert.Single(shown);
            Assert.IsType<MiniGameResultWindowType>(windowType);
            var result = Assert.IsType<MiniGameWindowOptions>(windowOptions);
            Assert.Same(careerist, result.Careerist);
            Assert.Equal(40, result.XpReward);
            Assert.IsType<MediumLootbox>(result.Lootbox);
            // The player's entry, named after the persona and given the saved place 2, comes
            // first; the three saved names then fill the other places in order: the first gets 1,
            // and the next two get 3 and 4, skipping 2.
            Assert.Equal(new[] { "2. Max", "1. Ann", "3. Bob", "4. Cid" }, result.Results.Select(r => r.NameAndPlaceString));
            Assert.True(result.Results[0].IsMy);

            // Collecting clears the saved reward, so the next start shows nothing.
            result.AfterCollectRewardAction();
            Restore().Execute();
            // The list still holds one entry, so the second restore opened no window.
            Assert.Single(shown);
            Assert.False(PlayerPrefs.HasKey(".mvo"));
        }
    }
}

/*
 * Runs one mini-game from loading to the result window. Execute keeps the command alive and shows
 * the splash. It loads the mini-game scene additively while reporting progress, hides the HUD and
 * overhead UI, and sets up the level and participant. The splash's hide callback then starts
 * PlayGame, which plays music, waits, announces the start and awaits the finishing place. Complete
 * unloads the scene and restores the UI. It then reports results, dispatches a reward record with
 * generated rival names and opens the result window.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.Modules.Career.Events;
using GalraLio.MyGym.Modules.Career.MiniGames.VO;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    public class PlayMiniGameCommand : strange.extensions.command.impl.Command
    {
        [Inject] public ISplash Splash { get; set; }
        [Inject] public IPersonaManager PersonaManager { get; set; }
        [Inject] public IPersonaSpawner PersonaSpawner { get; set; }
        [Inject] public ILootboxGenerator LootboxGenerator { get; set; }

        [Inject] public MiniGameOptions Options { get; set; }
        [Inject] public MiniGameStarted MiniGameStarted { get; set; }
        [Inject] public MiniGameComplete MiniGameComplete { get; set; }

        [Inject] public SaveMiniGameRewardChannel SaveMiniGameRewardChannel { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        private MiniGameView minigame;
        private HUD hud;

        private Music music;


        public override async void Execute()
        {
            // Keeps the command alive across the awaits until Release in Complete.
            Retain();

            Splash.Show();
            music = UnityEngine.Object.FindObjectOfType<Music>();
            // Loaded additively so the current scene stays in place; Complete unloads this scene
            // by name.
            var op = SceneManager.LoadSceneAsync(Options.Scene, LoadSceneMode.Additive);
            var view = PersonaManager.GetView(Options.Careerist);
            
            // Requires a Music object among the loaded scenes.
            music.Stop();

            // update progress bar until load
            while(!op.isDone)
            {
                Splash.UpdateProgress(op.progress);
                await Task.Delay(100);
            }

            // Looked up only after loading finishes. Global view switching stays forbidden until
            // Complete turns it back on.
            hud = UnityEngine.Object.FindObjectOfType<View.UI.GUIRoot>().hud;
            hud.ModeSelectStrategy.ForbidGlobalViewSwitching = true;
            hud.gameObject.SetActive(false);

            OverheadUIManager.instance.SetDefaultDisplayMode(false);

            // Looked up only after the scene load completes.
            minigame = UnityEngine.Object.FindObjectOfType<MiniGameView>();
            
            // setup level
            minigame.SetupLevel(Options.Level);
            minigame.SetupParticipant(view, Options.AutoPlay, PersonaSpawner);
            minigame.SetupParameters(Options.Suitabilities);

            // start play
            Splash.Hide(PlayGame);
        }


        private async void PlayGame()
        {
            if(Options.ShowTutorial) minigame.StartAfterTutorial();
            
            music.Play(minigame.GetMusic());
            // wait a bit
            await 1f;

            MiniGameStarted.Dispatch();

            // Awaits the end of the game and yields the finishing place, which later code expects
            // to be 1 to 4.
            int place = await minigame.PlayMiniGame();

            music.Stop();
            // Complete runs from the splash show callback, so the unload and UI restore happen
            // behind the splash.
            Splash.Show(() => Complete(place));
        }


        private async void Complete(int place)
        {
            //unload active minigame view
            var op = SceneManager.UnloadSceneAsync(Options.Scene);
            while(!op.isDone)
            {
                Splash.UpdateProgress(op.progress);
                await Task.Delay(100);
            }

            OverheadUIManager.instance.SetDefaultDisplayMode(true);
            hud.gameObject.SetActive(true);
            hud.ModeSelectStrategy.ForbidGlobalViewSwitching = false;

            // This XP value is reused for the results signal, the saved record and the window.
            var xpReward = Options.Event.GetXpRewardForPlace(place);
            MiniGameComplete.Dispatch(new MiniGameResults
            {
                Careerist = Options.Careerist,
                Level = Options.Level,
                Scene = Options.Scene,
                Place = place,
                Xp = xpReward,
                Result = 0
            });

            music.ShufflePlay();
            // Release comes after the results dispatch; the window setup below does not await.
            Release();

            var careeristName = Options.Careerist.Person.Name;
            var lootbox = Options.Event.PrepareLootboxForPlace(LootboxGenerator, place, false);
            var options = new MiniGameWindowOptions
            {
                Careerist = Options.Careerist,
                Results = new System.Collections.Generic.List<MiniGameResultRecord>
                {
                    new MyMiniGameResultRecord{Place = place, Name = careeristName},
                },
                Lootbox = lootbox,
                XpReward = xpReward
            };

            var gender = Options.Careerist.Person.Appearance.gender;
            // Three names, excluding the player's, one for each other place.
            var names = PersonaSpawner.GenerateUniqueNamesFor<Persons.Careerist>(gender, 3, new[] { careeristName }).ToList();

            // Dispatches a filled record holding the place, XP, event id and rival names.
            // TryRestoreMiniGameRewardCommand rebuilds the same window from such a record.
            SaveMiniGameRewardChannel.Dispatch(new MiniGameResultVO
            {
                id = Options.Careerist.Person.Id,
                place = place,
                xp = xpReward,
                names = names,
                EventId = Options.Event.Id,
                Filled = true
            });

            // Fills the other places of four, taking one name each. For example, place 2 gives
            // rows for places 1, 3 and 4, with the names in their generated order. The three names
            // cover exactly three places, so the place must be between 1 and 4.
            for(int i = 1; i <= 4; i++)
            {
                if (i == place) continue;
                options.Results.Add(new MiniGameResultRecord { Place = i, Name = names[0] });
                names.RemoveAt(0);
            }

            // Once the reward is collected, a default record is dispatched on the save channel.
            options.AfterCollectRewardAction = () => SaveMiniGameRewardChannel.Dispatch(default(MiniGameResultVO));

            WindowWithOptionsRequest.Dispatch(new MiniGameResultWindowType(), options);
        }
    }
}

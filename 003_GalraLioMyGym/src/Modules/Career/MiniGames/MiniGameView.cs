/*
 * Runs one mini-game scene: it activates a level child, dresses the player and the bots, passes
 * stats into the PlayMaker game master and hands the final place back through a task. SetupLevel
 * must come before SetupParticipant, which reads the chosen level's bots; SetupParameters and
 * PlayMiniGame follow. StartGame runs at most once per participant and is reached by a tap, by
 * CompleteTutorial, or at once from PlayMiniGame when the participant is a bot. OnGameComplete
 * resolves the task that PlayMiniGame returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.View.Actors.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    public class MiniGameView : strange.extensions.mediation.impl.View
    {
        [Header("Player")]
        [SerializeField, EditorAssigned]
        private CharacterBodyController player;

        [SerializeField, EditorAssigned]
        private PlayMakerFSM playerCharacter;

        [Header("Music")]
        [SerializeField, EditorAssigned]
        private List<AudioClip> clips;

        [Header("Other")]
        [SerializeField, EditorAssigned]
        private Avatar femaleAvatar;

        [SerializeField, EditorAssigned]
        private PlayMakerFSM gameMaster;

        [SerializeField, EditorAssigned]
        private AnimatorOverrideController femaleController;

        [SerializeField, EditorAssigned]
        private BotOverheadIndicator botIndicator;

        [Inject]
        public AvatarLoader AvatarLoader { set; get; }

        [Inject]
        public IFriendsManager FriendsManager { set; get; }

        [EditorAssigned, SerializeField]
        private GameObject tapZone;

        [EditorAssigned, SerializeField]
        private GameObject tutorial;

        [EditorAssigned, SerializeField]
        private GameObject helpButton;

        [EditorAssigned, SerializeField]
        private Text _tapStartText;

        private List<MiniGameLevel> levels;
        private MiniGameLevel chosenLevel;
        /// <summary>
        /// Created once per view, so only one result can ever be set on it; PlayMiniGame returns
        /// its task and OnGameComplete completes it.
        /// </summary>
        private readonly TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
        /// <summary>
        /// Static, so the rotation is shared by every view and carries over between mini games.
        /// </summary>
        private static int soundOrder;
        /// <summary>
        /// The counter is raised before the modulo, so with 3 clips the first call plays index 1,
        /// then 2, then 0; the list must not be empty.
        /// </summary>
        public AudioClip GetMusic() => clips[++soundOrder % clips.Count];
        /// <summary>
        /// True only between StartAfterTutorial and CompleteTutorial; taps are ignored meanwhile.
        /// </summary>
        private bool isTutorialActive;

        public void TapHandler()
        {
            if (!isTutorialActive)
                StartGame();
        }

        /// <summary>
        /// Shows the tutorial without setting isTutorialActive, so a tap can still start the game
        /// while it is open.
        /// </summary>
        public void ShowHelp()
        {
            tutorial.SetActive(true);
        }
        
        [UsedImplicitly]
        protected override void Awake()
        {
            base.Awake();
            // Passing true also collects inactive children, so levels are found before any of them
            // is activated.
            levels = GetComponentsInChildren<MiniGameLevel>(true).ToList();
        }
        
        public void StartAfterTutorial()
        {
            isTutorialActive = true;
            tutorial.SetActive(true);
        }

        [UsedImplicitly]
        public void CompleteTutorial()
        {
            isTutorialActive = false;
            tutorial.SetActive(false);
            StartGame();
        }

        public void SetupLevel(string levelId)
        {
            // First throws if no level has this id.
            chosenLevel = levels.First(level => level.Id == levelId);
            chosenLevel.gameObject.SetActive(true);
        }

        private bool _autoPlay;
        private bool _hasStart;
        public void SetupParticipant(PersonView person, bool autoPlay, IPersonaSpawner personaSpawner)
        {
            player.Customize(person.RuntimeCharacterSetupData, person.Appearance);
            _autoPlay = autoPlay;
            // Clearing the flag lets StartGame run again for this participant.
            _hasStart = false;

            if (_autoPlay)
            {
                if (_tapStartText != null)
                    _tapStartText.text = String.Empty;

                // A bot player gets no tap text and no tap zone, and the character FSM is told
                // through IsBot to play on its own.
                playerCharacter.FsmVariables.FindFsmBool("IsBot").Value = true;
                tapZone.SetActive(false);
            }

            TrySwitchToFemaleAnimations(person.Appearance.gender, player.gameObject);
            // A fresh list of friends already placed on bot icons, so each bot in this level gets
            // a different friend.
            _players = new List<Player>();
            foreach (var bot in chosenLevel.Bots)
            {
                // Each bot gets a random look of the player's view type and gender, a strictly
                // matched costume, and then the club costume.
                var appearance = personaSpawner.GenerateRandomAppearance(person.Appearance.viewType);
                appearance.gender = person.Appearance.gender;
                personaSpawner.RandomizeCostume(appearance, strictViewType: true);
                personaSpawner.UpdateToClubCostume(ref appearance, SportsmanType.Primary);
                bot.Customize(person.RuntimeCharacterSetupData, appearance);
                TrySwitchToFemaleAnimations(appearance.gender, bot.gameObject);
                // Not awaited: the loop goes on while avatars download, and each icon fills in
                // when its load ends.
                SetUpBotIcon(bot);
            }
        }

        private volatile List<Player> _players;

        private async Task SetUpBotIcon(CharacterBodyController bot)
        {
            // The indicator is created before a friend is looked up, so a bot with no friend left
            // keeps an indicator with its default image.
            var indicator = Instantiate(botIndicator, bot.transform, false);
            // Only Facebook friends not yet used by another bot are candidates.
            var followers = FriendsManager.Friends
                                          .Where(ft => ft.Type == PlayerType.Facebook && !_players.Contains(ft))
                                          .ToList();

            // Shuffling and then taking the first entry picks a random friend.
            followers.Shuffle();
            var follower = followers.FirstOrDefault();
            if (follower == null)
            {
                return;
            }

            // The friend is recorded before the await, so bots handled while this avatar loads
            // skip them.
            _players.Add(follower);
            var avatar = await AvatarLoader.GetAvatarAsync(follower.SocialNetwork, follower.NetworkId);
            // If the bot was destroyed during the load, SetAvatar returns without touching it.
            indicator.SetAvatar(avatar);
        }

        private void TrySwitchToFemaleAnimations(PersonAppearance.Gender gender, GameObject go)
        {
            var animator = go.GetComponent<Animator>();

            // Every gender other than Male gets the female avatar and controller; male characters
            // keep their animator as it is.
            if (gender != PersonAppearance.Gender.Male) 
            {
                 animator.avatar = femaleAvatar;
                 animator.runtimeAnimatorController = femaleController;
            }
        }

        public Task<int> PlayMiniGame()
        {
            // A bot participant starts at once; otherwise the game waits for a tap or for the
            // tutorial to end.
            if (_autoPlay)
            {
                StartGame();
            }
            return tcs.Task;
        }

        private void StartGame()
        {
            // Taps, tutorial completion and autoplay all come here, so this guard keeps the game
            // master from getting READYSETGO twice.
            if (_hasStart) return;

            _hasStart = true;
            helpButton.SetActive(false);
            gameMaster.SendEvent("READYSETGO");
        }

        /// <summary>
        /// Result is the finishing place; a second call would throw, since the task is already
        /// completed.
        /// </summary>
        [UsedImplicitly]
        public void OnGameComplete(int result)
        {
            Debug.Log($"Game complete on {result} place");
            tcs.SetResult(result);
        }

        /// <summary>
        /// Copies each exercise suitability into its game-master float: Power to CharStatArms,
        /// Cardio to CharStatCardio, Legs to CharStatLegs, Abs to CharStatPress. All four types
        /// must be present or First throws, and on duplicates the first entry wins; for example,
        /// (Power, 0.8) sets CharStatArms to 0.8.
        /// </summary>
        public void SetupParameters(List<(ExerciseType, float)> suitabilities)
        {
            gameMaster.FsmVariables.FindFsmFloat("CharStatArms").Value =
                    suitabilities.First(tuple => tuple.Item1 == ExerciseType.Power).Item2;

            gameMaster.FsmVariables.FindFsmFloat("CharStatCardio").Value =
                    suitabilities.First(tuple => tuple.Item1 == ExerciseType.Cardio).Item2;

            gameMaster.FsmVariables.FindFsmFloat("CharStatLegs").Value =
                    suitabilities.First(tuple => tuple.Item1 == ExerciseType.Legs).Item2;

            gameMaster.FsmVariables.FindFsmFloat("CharStatPress").Value =
                    suitabilities.First(tuple => tuple.Item1 == ExerciseType.Abs).Item2;
        }
    }
}

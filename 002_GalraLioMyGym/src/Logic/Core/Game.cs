/*
 * Tracks session-wide game status for other injected components: the current global state, the
 * game mode, the reason for the next gym load, and the read-only and pause flags. Init subscribes
 * handlers to four injected signals. State changes arrive through SwitchGameState, and pause and
 * resume arrive through ApplicationPausedSignal. Both ReloadGym and ReloadGameCompletely reset
 * LoadReason to General. Resuming in the Game state after a pause longer than the balance-data
 * threshold dispatches ReloadGym itself, optionally after running the one-shot BeforeReloadTask
 * coroutine. SwitchGameMode must read the old Mode before replacing it, because the load reason
 * depends on the transition.
 */
using System.Collections;
using Fabric.Crashlytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Core
{
    using System;

    public class Game
    {
        [Inject]
        public SwitchGameState SwitchGameState { get; set; }

        [Inject]
        public ReloadGym ReloadGym { private get; set; }

        [Inject]
        public ReloadGameCompletely ReloadGameCompletely { private get; set; }

        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal { get; set; }

        [Inject("Global")]
        public GalraLio.MyGym.Core.Strange.ICoroutineProvider CoroutineProvider { get; set; }

        public bool IsReadOnly { get; private set; }
        /// <summary>
        /// Counts entries into GameState.Game; a repeated dispatch of the same state does not
        /// increment it, because OnGameStateChanged ignores unchanged states.
        /// </summary>
        public int GameStateGameCount { get; private set; }
        public bool HasStarted
        {
            get { return state == GameState.Game; }
        }

        public bool IsInMainMode
        {
            get { return Mode == GameMode.MainGame; }
        }

        public bool IsInDemoMode
        {
            get { return Mode == GameMode.DemoLevel; }
        }

        public bool IsGamePaused { get; protected set; }
        public bool NoReloadAfterPause { get; set; }
        public bool IsFirstSession { get; set; }
        /// <summary>
        /// Optional hook run before a pause-triggered reload: it receives the reload action and
        /// must invoke it itself. It is cleared on first use, so it serves at most one reload.
        /// </summary>
        public Func<Action, IEnumerator> BeforeReloadTask;

        public LoadReason LoadReason { get; private set; }

        public bool IsInMiniGame { get; set; }

        /// <summary>
        /// Runs after injection, when the injected signals are available to subscribe to.
        /// </summary>
        [PostConstruct]
        public void Init()
        {
            SwitchGameState.AddListener(OnGameStateChanged);
            ApplicationPausedSignal.AddListener(OnApplicationPausedSignal);
            ReloadGym.AddListener(OnReloadGym);
            ReloadGameCompletely.AddListener(OnReloadGym);
        }

        private GameState state;

        private float pauseStartTime;

        void OnGameStateChanged(GameState gameState)
        {
            if (state != gameState)
            {
                if (gameState == GameState.Game)
                {
                    this.GameStateGameCount ++;
                }

                this.state = gameState;
                Crashlytics.SetKeyValue("GlobalState", gameState.ToString());

                // Entering the Game state while still paused restarts the pause timer, so time
                // spent paused in other states does not count toward the reload threshold on
                // resume.
                if (state == GameState.Game && IsGamePaused)
                {
                    pauseStartTime = GalraLio.Time.realtimeSinceStartup;
                }
            }
        }

        public void SwitchToReadOnly()
        {
            IsReadOnly = true;
        }

        public void SwitchGameMode(GameMode gameMode)
        {
            // Computed before Mode is overwritten. DemoLevel to MainGame gives AfterFriend, any
            // mode to DemoLevel gives Friend, and every other transition gives General.
            LoadReason = GetLoadReasonWithGameMode(Mode, gameMode);

            Mode = gameMode;
            Crashlytics.SetKeyValue("GameMode", gameMode.ToString());
        }

        private LoadReason GetLoadReasonWithGameMode(GameMode currentGameMode, GameMode newGameMode)
        {
            switch (newGameMode)
            {
                case GameMode.MainGame:
                    if (currentGameMode.Equals(GameMode.DemoLevel))
                        return LoadReason.AfterFriend;
                    break;
                case GameMode.DemoLevel:
                    return LoadReason.Friend;
            }
            return LoadReason.General;
        }

        public GameMode Mode { get; set; } = GameMode.MainGame;

        void OnReloadGym()
        {
            // Shared by both reload signals, so any gym reload or full reload resets the reason.
            this.LoadReason = LoadReason.General;
        }

        void OnApplicationPausedSignal(bool pause)
        {
            var time = GalraLio.Time.realtimeSinceStartup;
            if (pause)
            {
                // A duplicate pause event is ignored, so the original pause start time is kept.
                if (IsGamePaused)
                {
                    GalraLio.Debug.LogWarning("Pause event received while already in pause!");
                    return;
                }

                IsGamePaused = true;
                pauseStartTime = time;
            }
            else
            {
                if (!IsGamePaused)
                {
                    GalraLio.Debug.LogWarning("Unpause event received while already in pause!");
                    return;
                }

                IsGamePaused = false;

                // A reload is considered only in the Game state with NoReloadAfterPause unset;
                // otherwise resuming just clears the pause flag.
                if (state == GameState.Game && !NoReloadAfterPause)
                {
                    var elapsedTime = time - pauseStartTime;
                    // Clamps a negative delta: a pause started at 120.0 and ended at 118.5 gives
                    // -1.5, which becomes 0 and cannot trigger a reload.
                    if (elapsedTime < 0f)
                    {
                        GalraLio.Debug.LogWarning(string.Format("Time was gone backwards while game was on pause! Using zero delta. Pause start: {0}, pause end: {1}", pauseStartTime, time));
                        elapsedTime = 0f;
                    }

                    // The comparison is strictly greater, in seconds: with a 600-second threshold,
                    // a 601-second pause reloads and a 600-second pause does not.
                    if (elapsedTime > DataTables.instance.balanceData.GameCore.reloadGamePauseTime.TotalSeconds)
                    {
                        if (BeforeReloadTask != null)
                        {
                            // LoadReason is set and ReloadGym dispatched only when the task
                            // invokes the callback. The task field is cleared right after the
                            // coroutine starts, not when it finishes.
                            CoroutineProvider.StartCoroutine(BeforeReloadTask(() =>
                            {
                                LoadReason = LoadReason.Pause;
                                ReloadGym.Dispatch();
                            }));
                            BeforeReloadTask = null;
                        }
                        else
                        {
                            LoadReason = LoadReason.Pause;
                            ReloadGym.Dispatch();
                        }
                    }
                }
            }
        }
    }
}

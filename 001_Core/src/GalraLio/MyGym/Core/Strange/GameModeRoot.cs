/*
 * Unity view that creates and starts its game mode context in Awake, signals in Start that the
 * game scene has loaded, and signals that the context was removed when it is destroyed. The Binder
 * property exposes that context's binder to callers.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Rewards;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange
{
    public class GameModeRoot : CoroutinerContextView, IBinderProvider
    {
        GameModeContext gameModeContext;

        [Inject]
        public GameModeContextRemoved GameModeContextRemoved { get; set; }

        [Inject]
        public Game Game { get; set; }

        [Inject]
        public GameSceneLoaded GameSceneLoaded { get; set; }

        [UsedImplicitly]
        public void Awake()
        {
            gameModeContext = new GameModeContext(this);
            context = gameModeContext;
            context.Start();
        }

        [UsedImplicitly]
        public void Start()
        {
            // Unity calls Start after Awake, so this signal fires once the context has been
            // started.
            GameSceneLoaded.Dispatch();
        }

        protected override void OnDestroy()
        {
            // The removal signal is dispatched before the base teardown runs.
            GameModeContextRemoved.Dispatch();
            base.OnDestroy();
        }

        public strange.extensions.injector.api.IInjectionBinder Binder
        {
            // Reads gameModeContext, which stays null until Awake has run.
            get { return gameModeContext.Binder; }
        }
    }
}

/*
 * Startup steps for a StrangeIoC command sequence. StartLaunchGameCommand loads the save into the
 * injected SaveContainer, WaitForStoreToInitCommand holds the sequence until the IAP store is
 * ready or the server is offline, and FinishLoadingGame reads the same SaveContainer to start the
 * game. FinishLoadingGame therefore needs the launch command to have filled SaveData first. Each
 * command calls Retain and then Release, so the sequence moves on only after its work ends, even
 * across awaits.
 */
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logics;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    /// <summary>
    /// Carries the loaded save from the launch command to the finishing command through injection.
    /// </summary>
    public class SaveContainer
    {
        public SaveData SaveData { get; set; }
    }

    public class StartLaunchGameCommand : Command
    {
        [Inject] public IInjectionBinder Binder { get; set; }
        [Inject] public SaveHolder SaveHolder { get; set; }
        [Inject] public ISaver Saver { get; set; }
        [Inject] public Logic.Core.Game Game { get; set; }
        [Inject] public Messaging Messaging { get; set; }
        [Inject] public PerformingLoadingStep PerformingLoadingStep { get; set; }
        [Inject] public IAnalytics Analytics { get; set; }
        [Inject] public SaveContainer SaveContainer { get; set; }

        public override async void Execute()
        {
            // Execute returns at the first await, so Retain keeps the command from counting as
            // finished until Release runs at the end.
            Retain();

            UnityEngine.Object.FindObjectOfType<GUIRoot>().windows.OnShowDefault();

            // The save is awaited before the loading step is dispatched and before it is applied,
            // so neither sees missing data.
            SaveContainer.SaveData = await SaveHolder.RetreiveAsync();

            PerformingLoadingStep.Dispatch(LoadingStep.Launching);

            Saver.LoadFromSave(SaveContainer.SaveData);

            // IsInitial marks a save with no prior progress, which makes this the first session.
            Game.IsFirstSession = SaveContainer.SaveData.IsInitial;

            Release();
        }
    }

    public class WaitForStoreToInitCommand : Command
    {
        [Inject] public IIapStore IapStore { get; set; }
        [Inject] public IServerApi ServerApi { get; set; }

        public override async void Execute()
        {
            Retain();
            // The loop stops as soon as either condition holds, so an offline server never blocks
            // startup waiting for the store.
            while (IapStore.CompletedInit == false && ServerApi.Offline == false)
            {
                // Yields between checks instead of spinning within one frame.
                await 0.1f;
            }

            Release();
        }
    }

    public class FinishLoadingGame : Command
    {
        [Inject] public ShoppingProvider Shop { get; set; }
        [Inject] public SwitchGameState SwitchGameState { get; set; }
        [Inject] public LogicGuard LogicGuard { get; set; }
        [Inject] public AppSettings AppSettings { get; set; }
        [Inject] public GameStarted GameStarted { get; set; }
        [Inject] public SaveContainer SaveContainer { get; set; }

        public override void Execute()
        {
            Retain();
            Shop.PrepareShops();

            CameraController.instance.enabled = true;

            SwitchGameState.Dispatch(GameState.Game);

            // SaveTimestamp is passed as null when the save has no Result or Header.
            LogicGuard.OnGameStarted(new global::Logic.FacadesBase.GameStartedData(SaveContainer.SaveData.IsInitial, SaveContainer.SaveData.Result?.Header?.SaveTimestamp));
            // Switches texture upload time slicing to the in-game setting once loading is over.
            QualitySettings.asyncUploadTimeSlice = AppSettings.Data.AsyncUploadTimeSliceInGame;
            GameStarted.Dispatch(SaveContainer.SaveData.IsInitial);

            Release();
        }
    }
}

/*
 * Runs the final startup step. It shows the default window, waits for the save held by SaveHolder
 * and loads it into the game. It then waits for the store, prepares the shops and switches the
 * game into its playing state. The command stays retained for the whole run because each await
 * hands control back before the work is done.
 */
using System;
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
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using Logic.FacadesBase;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
  public class LaunchGameCommand : Command
  {
    [Inject]
    public IIapStore IapStore { get; set; }

    [Inject]
    public IInjectionBinder Binder { get; set; }

    [Inject]
    public SaveHolder SaveHolder { get; set; }

    [Inject]
    public SwitchGameState SwitchGameState { get; set; }

    [Inject]
    public ShoppingProvider Shop { get; set; }

    [Inject]
    public GameStarted GameStarted { get; set; }

    [Inject]
    public ISaver Saver { get; set; }

    [Inject]
    public Logic.Core.Game Game { get; set; }

    [Inject]
    public Messaging Messaging { get; set; }

    [Inject]
    public AppSettings AppSettings { get; set; }

    [Inject]
    public LogicGuard LogicGuard { get; set; }

    [Inject]
    public PerformingLoadingStep PerformingLoadingStep { get; set; }

    [Inject]
    public IAnalytics Analytics { get; set; }

    [Inject]
    public IServerApi ServerApi { get; set; }

    public override async void Execute()
    {
      // Execute is async void, so without Retain the sequence would treat the command as finished
      // at the first await.
      Retain();
      
      UnityEngine.Object.FindObjectOfType<GalraLio.MyGym.View.UI.GUIRoot>().windows.OnShowDefault();
      var data = await SaveHolder.RetreiveAsync();

      PerformingLoadingStep.Dispatch(LoadingStep.Launching);
      Saver.LoadFromSave(data);
      Game.IsFirstSession = data.IsInitial;

      // This loop has no count limit. It ends only when store init completes or the server is
      // reported offline.
      while (!IapStore.CompletedInit && !ServerApi.Offline)
        await AsyncTools.GetAwaiter(1);

      // Runs only after the wait above, so shops are prepared once the store has initialised or
      // the server is offline.
      Shop.PrepareShops();
      CameraController.instance.enabled = true;
      SwitchGameState.Dispatch(GameState.Game);
      // The timestamp is null when Result or Header is null.
      LogicGuard.OnGameStarted(new GameStartedData(data.IsInitial,
                                data.Result?.Header?.SaveTimestamp));
      // Sets Unity's per-frame async upload time budget to the in-game value from AppSettings.
      QualitySettings.asyncUploadTimeSlice = AppSettings.Data.AsyncUploadTimeSliceInGame;
      GameStarted.Dispatch(data.IsInitial);

      Release();
    }
  }
}

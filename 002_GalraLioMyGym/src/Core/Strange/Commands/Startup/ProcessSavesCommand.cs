/*
 * Downloads the local save and then the remote save for the stored client id. If either came from
 * a newer build, it stops with an update prompt; otherwise the automatic solver chooses between
 * them. SaveHolder then receives the solver's save, an initial save, or a save picked through the
 * manual solver, for the launch step that awaits it.
 */
using System;
using System.Diagnostics;
using System.IO;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.UserReport;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
  public class ProcessSavesCommand : Command
  {
    [Inject]
    public LocallySavedData LocalData { get; set; }

    [Inject]
    public SavePipeline SavePipeline { get; set; }

    [Inject]
    public IStoreOpener StoreOpener { get; set; }

    [Inject("Offline")]
    public ISaveIoWorker LocalWorker { get; set; }

    [Inject("Online")]
    public ISaveIoWorker RemoteWorker { get; set; }

    [Inject]
    public IAutoConflictSolver AutoConflictSolver { get; set; }

    [Inject]
    public IManualConflictSolver ManualConflictSolver { get; set; }

    [Inject]
    public IModalConfirmWindow ModalConfirmWindow { get; set; }

    [Inject]
    public PerformingLoadingStep PerformingLoadingStep { get; set; }

    [Inject]
    public SaveHolder SaveHolder { get; set; }

    [Inject]
    public QuitFromApp QuitFromApp { get; set; }
    [Inject]
    public ContactSupportRequest ContactSupportRequest { get; set; }

    [Inject]
    public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

    [Inject]
    public DebugSettings DebugSettings { get; set; }

    /// <summary>
    /// Execute is async void, so the command returns to Strange at the first await. The rest runs
    /// as the downloads finish, and no Retain holds the sequence on these paths.
    /// </summary>
    public override async void Execute()
    {
      PerformingLoadingStep.Dispatch(LoadingStep.Downloading);
      var clientId = LocalData.ClientId;

      var localParsedResult = await SavePipeline.GetSaveModelAsync(LocalWorker, clientId);
      var localSave = new LocalSaveData(localParsedResult);
      var remoteParsedResult = await SavePipeline.GetSaveModelAsync(RemoteWorker, clientId);
      var remoteSave = new RemoteSaveData(remoteParsedResult);
      PerformingLoadingStep.Dispatch(LoadingStep.Downloaded);

      // When the client is outdated, no save is set; the only thing that follows is the update
      // window queued by ClientIsOutdated.
      if (ClientIsOutdated(localSave, remoteSave))
        return;

      var solveResult = AutoConflictSolver.Solve(localSave, remoteSave);
      switch (solveResult.Status)
      {
        case ConflictSolveStatus.BothEmpty:
          SaveHolder.SetSave(new InitialSaveData());
          break;

        case ConflictSolveStatus.BothCorrupted:
          PerformingLoadingStep.Dispatch(LoadingStep.Error);
          ModalConfirmWindow.QueueModalConfirmMessage(Loc.Get("SaveGameLoadingFailedHeader"),
                        Loc.Get("StartupErrorSaveParsinfError"),
              () =>
              {
                // Runs on the confirm button. It opens the user report window with the
                // save-loading support topic appended after a newline.
                WindowWithOptionsRequest.Dispatch(new UserReportWindowType(),
                  new UserReportWindowOptions
                  {
                    AdditionalInformation = "\n" + SupportRequest.SaveLoadingFailed.Topic
                  });
              },
              Loc.Get("idSupport"), null, "");

          // Retained with no matching Release in this command; it is the sequence's last
          // command, so nothing waits on it.
          Retain();
          // The solver gives no save here, so the holder stays empty and the launch waits while
          // the error window is up.
          SaveHolder.SetSave(solveResult.Result);
          break;

        case ConflictSolveStatus.NotSolved:
          // This call is awaited, so the holder is filled only after the manual solver returns a
          // save.
          var manualSave = await ManualConflictSolver.Solve(localSave, remoteSave);
          SaveHolder.SetSave(manualSave);
          break;
          
        // Every other status uses the save the automatic solver put in its result.
        default:
          SaveHolder.SetSave(solveResult.Result);
          break;
      }
    }

    /// <summary>
    /// Returning true means startup must stop. Example: the local save is from the current build
    /// and the remote one from a newer build. With DebugSettings UseLocalSave on, this returns
    /// false and loading goes on; with it off, the update window is queued and this returns true.
    /// </summary>
    private bool ClientIsOutdated(LocalSaveData localSave, RemoteSaveData remoteSave)
    {
      if (!localSave.SaveCameFromNewerBuild && !remoteSave.SaveCameFromNewerBuild)
        return false;

      if (DebugSettings.Data.UseLocalSave && !localSave.SaveCameFromNewerBuild)
        return false;

      ModalConfirmWindow.QueueModalConfirmMessage(
        Loc.Get("SaveGameLoadingFailedHeader"),
        Loc.Get("StartupErrorOldClient"),
        () => {
          StoreOpener.OpenStore();
          QuitFromApp.Dispatch(false);
        },
        Loc.Get("UpdateGameButton"));

      return true;
    }

    /// <summary>
    /// Conditional("DEBUG") removes calls to this method from builds without the DEBUG symbol. The
    /// method writes the loaded save as JSON to savefile.loaded.json under the persistent data
    /// path.
    /// </summary>
    [Conditional("DEBUG")]
    private void WriteLoadedSaveAsJson(SaveData result)
    {
      File.WriteAllText(Application.persistentDataPath + "/savefile.loaded.json",
                        SavePipeline.ToJson(result.Result));
    }
  }
}

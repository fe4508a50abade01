/*
 * Switches the game to its loading state, shows the splash progress from 0 and additively loads
 * the main scene named in AppSettings. While loading, it copies the load progress to the splash
 * about every 100 ms.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
  public class StartMainSceneLoading : Command
  {

    [Inject]
    public ISplash Splash { get; set; }

    [Inject]
    public SwitchGameState SwitchGameState { get; set; }

    [Inject]
    public PerformingLoadingStep PerformingLoadingStep { get; set; }

    [Inject]
    public AppSettings AppSettings { get; set; }

    public override async void Execute()
    {
      PerformingLoadingStep.Dispatch(LoadingStep.LoadingScene);
      
      SwitchGameState.Dispatch(GameState.Loading);
      Splash.UpdateProgress(0);
      Splash.ShowProgress();
      
      var op = SceneManager.LoadSceneAsync(AppSettings.Data.MainSceneName, LoadSceneMode.Additive);
      // The loop exits once isDone is set, so the last progress shown is the value read on the
      // previous pass.
      while (!op.isDone)
      {
        Splash.UpdateProgress(op.progress);
        await Task.Delay(100);
      }
    }
  }
}

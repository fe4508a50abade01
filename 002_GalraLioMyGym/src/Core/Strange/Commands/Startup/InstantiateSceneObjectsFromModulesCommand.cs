/*
 * For each name in ActiveAddons, in list order, loads a SceneObjectInstaller asset from Resources
 * at "Installers/<name>" and calls Install on it. Names with no such asset are skipped without
 * error.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Modules;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
  public class InstantiateSceneObjectsFromModulesCommand : Command
  {
    [Inject]
    public GameContextInstallersHolder InstallersHolder { get; set; }

    public override void Execute()
    {
      foreach (var installerName in InstallersHolder.ActiveAddons)
      {
        var installer = Resources.Load<SceneObjectInstaller>($"Installers/{installerName}");
        if (installer != null)
          installer.Install();
      }
    }
  }
}

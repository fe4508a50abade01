/*
 * Initialises the shared Loc instance with the provider bound under "Initial" and then asks the
 * splash to show a tip. Both steps run synchronously inside Execute.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Localization;
using GalraLio.MyGym.View.UI;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
  public class SetInitialLocalizationCommand : Command
  {
    [Inject("Initial")]
    public ILocalizationDataProvider LocalizationDataProvider { get; set; }

    [Inject]
    public ISplash Splash { get; set; }

    public override void Execute()
    {
      Loc.instance.Init(LocalizationDataProvider);
      Splash.ShowTip();
    }
  }
}

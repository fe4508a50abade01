/*
 * Initialises the shared Loc instance with the localization provider bound under the "DataTables"
 * name. This is the counterpart of the "Initial" provider used by SetInitialLocalizationCommand.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Localization;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
  public class SetDataTablesLocalizationCommand : Command
  {
    [Inject("DataTables")]
    public ILocalizationDataProvider LocalizationDataProvider { get; set; }

    public override void Execute()
    {
      Loc.instance.Init(LocalizationDataProvider);
    }
  }
}

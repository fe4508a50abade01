/*
 * Stores a fresh InitialSaveData in SaveHolder. Later startup steps that read the holder then get
 * an initial save instead of a downloaded one.
 */
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
  public class PrepareInitialSaveCommand : Command
  {
    [Inject]
    public SaveHolder SaveHolder { get; set; }

    public override void Execute()
    {
      SaveHolder.SetSave(new InitialSaveData());
    }
  }
}

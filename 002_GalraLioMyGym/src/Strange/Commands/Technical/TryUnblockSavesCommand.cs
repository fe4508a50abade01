/*
 * Outside demo mode, turns local auto-save back on, marks saving as enabled with the Initial
 * blocking context and requests a save on this frame, so saving is enabled before that save is
 * requested.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Serialization;

using strange.extensions.command.impl;

namespace GalraLio.MyGym.Strange.Commands.Technical {
    public class TryUnblockSavesCommand : Command {
        [Inject] public LocallySavedData LocallySavedData { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }
        [Inject] public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }
        [Inject] public Game Game { get; set; }

        public override void Execute() {
            if (Game.IsInDemoMode) { return; }

            LocallySavedData.EnableAutoSave();
            ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.Initial);
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }
    }
}

/*
 * Reports the Loading step, then has the save holder restore its snapshot, such as the one made by
 * the reload or friend-gym commands.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;

using strange.extensions.command.impl;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading {
    public class RestoreSaveCommand : Command {
        [Inject] public SaveHolder SaveHolder { get; set; }
        [Inject("Offline")] public ISaveIoWorker LocalWorker { get; set; }
        [Inject] public SavePipeline SavePipeline { get; set; }
        [Inject] public PerformingLoadingStep PerformingLoadingStep { get; set; }

        public override void Execute() {
            PerformingLoadingStep.Dispatch(LoadingStep.Loading);
            SaveHolder.RestoreSnapshot();
        }
    }
}

/*
 * Reads the local save through the worker injected as "Offline" and stores it as the save holder's
 * snapshot. It fails if the game has not started, does nothing in demo mode, and fails with a
 * warning when the local save has errors or is empty.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;

using strange.extensions.command.impl;
using UnityEngine;

using GalraLio.MyGym.Logic.Rooms;

namespace GalraLio.MyGym.Strange.Commands.Technical.Reloading {
    public class ReloadMyGymCommand : Command {
        [Inject] public SaveHolder SaveHolder { get; set; }
        [Inject] public SavePipeline SavePipeline { get; set; }
        [Inject("Offline")] public ISaveIoWorker LocalWorker { get; set; }
        [Inject] public Game Game { get; set; }

        public override async void Execute() {
            if (!Game.HasStarted) {
                Fail();
                return;
            }
            // Demo mode returns without Fail or Retain, so the sequence simply continues.
            if (Game.IsInDemoMode) { return; }
            Retain();

            var parsingResult = await SavePipeline.GetSaveModelAsync(LocalWorker);
            if (parsingResult.HasErrors || parsingResult.IsEmpty) {
                Fail();
                Release();
                Debug.LogWarning("Could not load local save for reloading, ignoring");
                return;
            }

            SaveHolder.MakeSnapshot(new LocalSaveData(parsingResult));
            Release();
        }
    }
}

/*
 * Runs one of three built-in tutorial sequences, chosen by SequenceId, and keeps the state active
 * until the sequence reports completion. On entry the sequence gets its dependencies injected, is
 * initialised, receives the finish callback and is started, in that order. On finish it is
 * destroyed and the step ends.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.Sequences;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class PerformLegacySequenceStep : TutorialStep
    {
        public string SequenceId;

        /// <summary>
        /// The list is built per step instance, so each action owns its own sequence objects.
        /// </summary>
        private readonly List<TutorSequenceBase> sequences = new List<TutorSequenceBase>
        {
            new TutorSequenceJuiceBar(),
            new TutorSequenceLaneQuests(),
            new TutorSequenceNewTrainer()
        };

        [Inject]
        public IInjectionBinder Binder { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            // First throws if no sequence has a matching ID.
            var sequence = sequences.First(seq => seq.ID == SequenceId);
            Binder.injector.Inject(sequence);
            sequence.Init();
            sequence.OnSequenceFinished = OnSequenceFinished;
            sequence.Start();
        }
        
        private void OnSequenceFinished(TutorSequenceBase tutorSequenceBase)
        {
            tutorSequenceBase.OnDestroy();
            Finish();
        }
    }
}

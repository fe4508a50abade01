/*
 * Trainers tutorial, needed once the trainers feature reports CanUse. It keeps the base Init,
 * which always returns true, so Init never drops it.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences
{
    public class TrainersTutorialSequence : TutorialSequence
    {
        [Inject] public LogicTrainers LogicTrainers { get; set; }

        public override bool IsNeeded => LogicTrainers.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.CanUse;

        public override string Id => "TutorSequenceTrainersUnlock";
    }
}

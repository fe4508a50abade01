/*
 * Tutorial sequence needed only while the shared LinaGymTutorialNeeded flag is set;
 * TutorialSharedState.Reset clears that flag.
 */
using GalraLio.MyGym.Logic.Tutorial;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class LinaGymTutorialSequence : TutorialSequence
    {
        [Inject] public TutorialSharedState TutorialSharedState { get; set; }

        public override bool IsNeeded => TutorialSharedState.LinaGymTutorialNeeded;

        public override string Id => "LinaGymTutorialSequence";
    }
}

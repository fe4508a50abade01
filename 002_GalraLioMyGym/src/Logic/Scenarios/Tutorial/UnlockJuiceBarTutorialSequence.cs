/*
 * Juice bar unlock tutorial, needed while the feature reports AvailableForUnlock. Init drops it at
 * game start if the juice bar is already usable.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.JuiceBar;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rooms.Facade;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class UnlockJuiceBarTutorialSequence : TutorialSequence
    {
        [Inject] public LogicJuiceBar LogicJuiceBar { get; set; }

        public override string Id => "TutorSequenceJuiceBarOpen";

        public override bool IsNeeded => LogicJuiceBar.CanUseMyFeature.Type == CanUseFeatureResult.ResultType.AvailableForUnlock;

        public override bool Init()
        {
            return LogicJuiceBar.CanUseMyFeature.Type != CanUseFeatureResult.ResultType.CanUse;
        }
    }
}

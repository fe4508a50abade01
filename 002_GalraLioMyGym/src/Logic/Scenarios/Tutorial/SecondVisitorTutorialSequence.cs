/*
 * Tutorial sequence needed only when the player profile level equals exactly 2, so it is skipped
 * once that level is passed.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.PlayerProfile;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class SecondVisitorTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        public override bool IsNeeded => PlayerProfile.level == 2;

        public override string Id => "SecondVisitorTutorialSequence";
    }
}

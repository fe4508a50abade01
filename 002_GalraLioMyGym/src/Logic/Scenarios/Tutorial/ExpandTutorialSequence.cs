/*
 * Tutorial sequence needed from player level 5, but only once the tutorial logic reports
 * FriendsTutorialSequence finished, which puts it after that sequence at the same level threshold.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class ExpandTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject] public LogicTutorial LogicTutorial { get; set; }

        public override string Id => "TutorSquenceExpand";

        public override bool IsNeeded =>
            PlayerProfile.level >= 5 && LogicTutorial.IsTutorialFinished<FriendsTutorialSequence>();
    }
}

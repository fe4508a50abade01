/*
 * Tutorial sequence needed from player level 5 on; ExpandTutorialSequence waits for this type to
 * finish before it becomes needed.
 */
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Tutorial;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class FriendsTutorialSequence : TutorialSequence
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }

        public override string Id => "TutorSequenceFriends";

        public override bool IsNeeded => PlayerProfile.level >= 5;
    }
}

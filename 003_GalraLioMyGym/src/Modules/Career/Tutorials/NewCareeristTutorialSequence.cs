/*
 * Top-priority (P0) tutorial that is needed only while the player's level is exactly one below the
 * career start level. Example: with LevelToStart 5, it is needed at level 4 only, not at level 5
 * or later.
 */
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.MyGym.Persons;

namespace GalraLio.MyGym.Modules.Career.Tutorials
{
    public class NewCareeristTutorialSequence : TutorialSequence
    {
        [Inject] public CareerConfig CareerConfig { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        public override Priority Priority => Priority.P0;
        public override string Id => "CareeristFirstComeTutorial";
        public override bool IsNeeded => PlayerProfile.level == CareerConfig.General.LevelToStart - 1;
    }
}

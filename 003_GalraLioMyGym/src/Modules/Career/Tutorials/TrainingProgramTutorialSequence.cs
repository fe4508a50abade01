/*
 * Needed once any careerist has experience level 2 or higher and cannot currently level up; an
 * empty roster leaves it not needed.
 */
using System.Linq;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Persons;

namespace GalraLio.MyGym.Modules.Career.Tutorials
{
    public class TrainingProgramTutorialSequence : TutorialSequence
    {
        [Inject] public IPersonaManager PersonaManager { get; set; }
        public override string Id => "CustomTrainingTutorial";
        public override bool IsNeeded => PersonaManager.GetAll<Careerist>().Any(careerist => careerist.ExpLevel.Level >= 2 && !careerist.ExpLevel.CanLevelUp);
    }
}

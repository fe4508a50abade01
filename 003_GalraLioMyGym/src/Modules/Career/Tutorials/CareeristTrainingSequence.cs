/*
 * Career training tutorial; IsNeeded simply mirrors whether career mode is open, read through
 * ICareerCenter.IsCareerAvailable.
 */
using GalraLio.MyGym.Logic.Scenarios.Tutorial;

namespace GalraLio.MyGym.Modules.Career.Tutorials
{
    public class CareeristTrainingSequence : TutorialSequence
    {
        [Inject] public ICareerCenter CareerCenter { get; set; }

        public override string Id => "CareerTrainingTutorial";
    
        public override bool IsNeeded => CareerCenter.IsCareerAvailable;
    }
}

/*
 * Marks the trainers button as a tutorial anchor and adds nothing to its base.
 */
namespace GalraLio.MyGym.Logic.Tutorial.Anchors
{
    public class TrainersButtonAnchor : TutorialAnchor
    {
    }
}

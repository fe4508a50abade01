/*
 * Immediate task that kills the person one second after acting, via a DOTween delayed call.
 */
using DG.Tweening;

namespace GalraLio.MyGym.Persons.Tasks
{
    public class KillPersonTask : ImmediatePersonTask
    {
        protected override void PerformAction()
        {
            DOVirtual.DelayedCall(1, () => PersonView.Person.Kill());
        }
    }
}

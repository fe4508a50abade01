/*
 * Task that finishes on its first update and then invokes its Callback.
 */
using System;

namespace GalraLio.MyGym.Persons.Tasks
{
    public class CallbackTask : PersonTask
    {
        public Action Callback { get; set; }

        public override UpdateResult OnUpdate(float dt)
        {
            return UpdateResult.Complete;
        }

        protected override void OnComplete()
        {
            base.OnComplete();
            // Callback must be set before the task completes, because invoking a null delegate
            // throws here.
            Callback();
        }
    }
}

/*
 * Base for tasks that perform one action inside Start and then report Complete on their first
 * update.
 */
namespace GalraLio.MyGym.Persons.Tasks
{
    public abstract class ImmediatePersonTask : PersonTask
    {
        protected abstract void PerformAction();

        protected override bool OnStart()
        {
            base.OnStart();
            
            PerformAction();

            return true;
        }

        public override UpdateResult OnUpdate(float dt)
        {
            return UpdateResult.Complete;
        }
    }
}

/*
 * Asks the person manager to kill its person when activated, cannot be interrupted, and reports
 * Running on every later update.
 */
namespace GalraLio.MyGym.Logic.Persons.Tasks
{
    public class TaskKill : Task
    {
        protected override bool isInterruptable => false;

        protected override void OnActivated()
        {
            // We die :(
            Person.PersonManager.KillCharacterRequest(Person.id);
        }

        protected override UpdateResult OnUpdate(float dt)
        {
            // Wait till death
            return UpdateResult.Running;
        }
    }
}

/*
 * Marks the equipment to book with a pending exercise when the task starts, then reports
 * completion on its very first update.
 */
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Persons.Tasks
{
    public class BookEquipment : PersonTask
    {
        public Equipment EquipmentToBook { get; set; }

        protected override bool OnStart()
        {
            EquipmentToBook.SchedulePendingExercise(false);

            return base.OnStart();
        }

        public override UpdateResult OnUpdate(float dt)
        {
            return UpdateResult.Complete;
        }
    }
}

/*
 * Marks a task that carries a settable equipment actor.
 */
using GalraLio.MyGym.View.Actors;


namespace GalraLio.MyGym.Persons.Tasks
{
    public interface IEquipmentTask
    {
        IEquipmentActor EquipmentActor { get; set; }
    }
}

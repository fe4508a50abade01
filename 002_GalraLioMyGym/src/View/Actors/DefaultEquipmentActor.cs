namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// The actor that equipment objects carry: EquipmentActor holds all of its behaviour, and the
    /// rooms' static equipment and the equipment views are of this kind.
    /// </summary>
    public class DefaultEquipmentActor : EquipmentActor
    {
    }
}

using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Persons
{
    /// <summary>
    /// How to spawn a persona: its look (a random one when null), its name (a generated one when
    /// null) and where it appears.
    /// </summary>
    public abstract class SpawnOptions
    {
        public PersonAppearance Appearance { get; set; }
        public string Name { get; set; }

        public abstract Destination GetPosition();
    }

    /// <summary>
    /// Spawns in a named zone of the room.
    /// </summary>
    public class ZoneSpawnOptions : SpawnOptions
    {
        public string SpawnZoneName { get; set; }

        public override Destination GetPosition() => new ZoneDestination(SpawnZoneName);
    }
}

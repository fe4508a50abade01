/*
 * Contract for one spawner among several. Each spawner answers whether it can spawn a type, either
 * by generic type or by type string, spawns that type and generates names. It also exposes a
 * Priority and its own type string.
 */
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Serialization;
using static GalraLio.MyGym.Data.Person.PersonAppearance;


namespace GalraLio.MyGym.Persons
{
    public interface IPersonaTypeSpawner
    {
        bool CanSpawn<T>() where T : PersonaType;
        T Spawn<T>(SpawnOptions options) where T: PersonaType, new();
        Priority Priority { get; }
        string GenerateName(Gender gender);

        string TypeString { get; }
        PersonaType Spawn(string typeString, SpawnOptions spawnOptions);
        bool CanSpawn(string typeString);
        string[] GenerateUniqueNames(Gender gender, int count, string[] exclude);
    }
}

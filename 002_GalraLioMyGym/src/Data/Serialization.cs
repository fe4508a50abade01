/*
 * Holds the save format version and a table mapping type names found in saved data to current
 * types. Each person data type appears under both the short Data.Person name and the full
 * GalraLio.MyGym name. Each trigger type appears both as a bare name with an empty assembly and
 * under its full namespace. Records written under any of these names therefore resolve to the same
 * type.
 */
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Common.Triggers;

namespace GalraLio.MyGym.Data
{
    public static class Serialization
    { 
        /// <summary>
        /// Save format version 28; readonly rather than const, so its value is read at run time
        /// instead of being copied into callers.
        /// </summary>
        public static readonly int CurrentVersion = 28;
        
        /// <summary>
        /// Several entries point to the same type, one for each name under which saved data may
        /// record it.
        /// </summary>
        public static readonly SerializationTypeMapping[] saveGameTypeMapping = new SerializationTypeMapping[] 
        {
            new SerializationTypeMapping( "Assembly-CSharp", "Data.Person.PersonData", typeof( PersonData ) ),
            new SerializationTypeMapping( "Assembly-CSharp", "Data.Person.PersonJuicerData", typeof( PersonJuicerData ) ),
            new SerializationTypeMapping( "Assembly-CSharp", "Data.Person.PersonSportsmanData", typeof( PersonSportsmanData ) ),
            new SerializationTypeMapping( "Assembly-CSharp", "Data.Person.PersonTrainerClientData", typeof( PersonTrainerClientData ) ),
            new SerializationTypeMapping( "Assembly-CSharp", "Data.Person.PersonTrainerData", typeof( PersonTrainerData ) ),
            new SerializationTypeMapping( "Assembly-CSharp", "Data.Person.PersonVisitorData", typeof( PersonVisitorData ) ),
            new SerializationTypeMapping( "Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonData", typeof( PersonData ) ),
            new SerializationTypeMapping( "Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonJuicerData", typeof( PersonJuicerData ) ),
            new SerializationTypeMapping( "Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonSportsmanData", typeof( PersonSportsmanData ) ),
            new SerializationTypeMapping( "Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonTrainerClientData", typeof( PersonTrainerClientData ) ),
            new SerializationTypeMapping( "Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonTrainerData", typeof( PersonTrainerData ) ),
            new SerializationTypeMapping( "Assembly-CSharp", "GalraLio.MyGym.Data.Person.PersonVisitorData", typeof( PersonVisitorData ) ),
            new SerializationTypeMapping( "","LevelTrigger", typeof(LevelTrigger)),
            new SerializationTypeMapping( "","TimeTrigger",typeof(TimeTrigger)),
            new SerializationTypeMapping( "Assembly-CSharp","GalraLio.MyGym.Logic.Common.Triggers.LevelTrigger", typeof(LevelTrigger)),
            new SerializationTypeMapping( "Assembly-CSharp","GalraLio.MyGym.Logic.Common.Triggers.TimeTrigger",typeof(TimeTrigger))
        };
    }

    /// <summary>
    /// Pairs an assembly name and type name, as they appear in serialized data, with the
    /// System.Type to use; the bare trigger entries leave assemblyName empty.
    /// </summary>
    public struct SerializationTypeMapping
    {
        public string assemblyName;
        public string typeName;
        public System.Type type;

        public SerializationTypeMapping ( string assemblyName, string typeName, System.Type type )
        {
            this.assemblyName = assemblyName;
            this.typeName = typeName;
            this.type = type;
        }
    }
}

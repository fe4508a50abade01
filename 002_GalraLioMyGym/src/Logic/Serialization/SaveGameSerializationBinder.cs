/*
 * Redirects chosen assembly and type name pairs to fixed types when reading, and leaves every
 * other lookup and all writing to the wrapped parent binder. The pairs come from the
 * SerializationTypeMapping array given to the constructor and are kept in a dictionary keyed by
 * TypeNameKey.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Serialization
{
    using Mapping = SerializationTypeMapping;

    /// <summary>
    /// Allows to use <see cref="Mapping"/>s in serialization process.
    /// </summary>
    public class SaveGameSerializationBinder : SerializationBinder
    {
        private SerializationBinder parentBinder;
        private Dictionary<TypeNameKey, System.Type> typeNameToTypeMap;

        public SaveGameSerializationBinder(SerializationBinder parentBinder, Mapping[] readTypeMapping)
        {
            this.parentBinder = parentBinder;

            // Dictionary.Add throws on a repeated assembly and type name pair, so the mapping
            // array must not list one twice.
            this.typeNameToTypeMap = new Dictionary<TypeNameKey,System.Type>(readTypeMapping.Length);
            foreach (Mapping m in readTypeMapping)
            {
                typeNameToTypeMap.Add(new TypeNameKey(m.assemblyName, m.typeName), m.type);
            }
        }

        public override System.Type BindToType(string assemblyName, string typeName)
        {
            System.Type type;
            if (typeNameToTypeMap.TryGetValue(new TypeNameKey(assemblyName, typeName), out type))
            {
                return type;
            }
            else
            {
                // Names without a mapping are resolved by the parent as if this binder were
                // absent.
                return parentBinder.BindToType(assemblyName, typeName);
            }
        }

        public override void BindToName(System.Type serializedType, out string assemblyName, out string typeName)
        {
            // Writing never uses the mapping, so saved names are whatever the parent produces.
            parentBinder.BindToName(serializedType, out assemblyName, out typeName);
        }

        internal struct TypeNameKey
        {
            internal readonly string AssemblyName;
            internal readonly string TypeName;

            public TypeNameKey(string assemblyName, string typeName)
            {
                AssemblyName = assemblyName;
                TypeName = typeName;
            }

            public override int GetHashCode()
            {
                // A null part hashes as zero. Swapped names give the same hash, but Equals still
                // tells them apart.
                return (AssemblyName != null ? AssemblyName.GetHashCode() : 0) ^ (TypeName != null ? TypeName.GetHashCode() : 0);
            }

            public override bool Equals(object obj)
            {
                if (!(obj is TypeNameKey))
                {
                    return false;
                }

                return Equals((TypeNameKey)obj);
            }

            public bool Equals(TypeNameKey other)
            {
                // String equality is ordinal and case-sensitive, and two null parts count as
                // equal.
                return this.AssemblyName == other.AssemblyName && this.TypeName == other.TypeName;
            }
        }
    }
}

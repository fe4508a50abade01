using System;
using System.Linq;

namespace GalraLio.Shared.Utils.TypeProperty
{
    public static class TypeHelper
    {
        /// <summary>
        /// A new instance of the type named typeName (assembly-qualified or full name, looked up
        /// in the loaded assemblies), which must be a T; default when the name is empty.
        /// </summary>
        public static T CreateInstanceOf<T>(string typeName)
        {
            if (string.IsNullOrEmpty(typeName)) return default;
            var type = Type.GetType(typeName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(typeName)).FirstOrDefault(found => found != null);
            if (type == null || !typeof(T).IsAssignableFrom(type))
                throw new ArgumentException($"'{typeName}' is not a known {typeof(T).Name} type", nameof(typeName));
            return (T) Activator.CreateInstance(type, true);
        }
    }
}

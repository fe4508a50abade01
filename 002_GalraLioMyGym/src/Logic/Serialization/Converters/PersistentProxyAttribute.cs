using System;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    /// <summary>
    /// Names the field whose value is persisted in place of the marked object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public class PersistentProxyAttribute : Attribute
    {
        /// <summary>
        /// Must name an instance field of the marked type, public or not. A null or empty name
        /// makes the converter throw. Subclasses inherit the attribute.
        /// </summary>
        public string persistentFieldName { get; set; }

        public PersistentProxyAttribute(string persistentFieldName)
        {
            this.persistentFieldName = persistentFieldName;
        }
    }
}

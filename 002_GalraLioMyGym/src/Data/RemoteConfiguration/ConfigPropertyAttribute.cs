using System;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// Fills the property from the config value under Key, read as CSV rows (array, list or
    /// dictionary of rows).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigPropertyAttribute : Attribute
    {
        public string Key { get; set; }

        /// <summary>
        /// An IConfigPostProcessor type, run after every member of the object is filled.
        /// </summary>
        public Type PostProcessor { get; set; }
    }

    /// <summary>
    /// Fills the property from the config value under Key, read as JSON.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigJsonPropertyAttribute : ConfigPropertyAttribute
    {
    }
}

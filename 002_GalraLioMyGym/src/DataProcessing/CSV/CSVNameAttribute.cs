using System;

namespace GalraLio.MyGym.DataProcessing.CSV
{
    /// <summary>
    /// Names the CSV column a field, property or one-parameter method is filled from. An empty
    /// name keeps the member out of the mapping. Public members without the attribute are filled
    /// from the column with their own name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class CSVNameAttribute : Attribute
    {
        public string Name { get; }

        public CSVNameAttribute(string name)
        {
            Name = name;
        }
    }
}

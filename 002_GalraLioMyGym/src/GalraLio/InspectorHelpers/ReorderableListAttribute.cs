using System;
using UnityEngine;

namespace GalraLio.InspectorHelpers
{
    /// <summary>
    /// Shows an array or list field as a reorderable list in the inspector. When LabelsEnumType is
    /// set, element i is labelled with the name of that enum's i-th value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReorderableListAttribute : PropertyAttribute
    {
        public Type LabelsEnumType { get; set; }
    }
}

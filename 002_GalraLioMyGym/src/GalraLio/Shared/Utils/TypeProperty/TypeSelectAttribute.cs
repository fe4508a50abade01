using System;
using UnityEngine;

namespace GalraLio.Shared.Utils.TypeProperty
{
    /// <summary>
    /// Edits a string field as a choice among the concrete subclasses of BaseType; the field holds
    /// the chosen type's full name, which TypeHelper.CreateInstanceOf turns into an instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TypeSelectAttribute : PropertyAttribute
    {
        public Type BaseType { get; }

        public TypeSelectAttribute(Type baseType)
        {
            BaseType = baseType;
        }
    }
}

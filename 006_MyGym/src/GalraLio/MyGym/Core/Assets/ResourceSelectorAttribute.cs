using System;
using UnityEngine;

namespace GalraLio.MyGym.Core.Assets
{
    /// <summary>
    /// Marks a string field as a path in Resources to an asset of resourceType, so the inspector
    /// offers a picker for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ResourceSelectorAttribute : PropertyAttribute
    {
        public readonly Type resourceType;

        public ResourceSelectorAttribute(Type resourceType)
        {
            this.resourceType = resourceType;
        }
    }
}

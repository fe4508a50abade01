using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Marks a field whose value is set in the editor (scene or prefab) rather than by code, so it
    /// counts as assigned.
    /// </summary>
    [MeansImplicitUse(ImplicitUseKindFlags.Assign)]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class EditorAssignedAttribute : Attribute
    {
    }
}

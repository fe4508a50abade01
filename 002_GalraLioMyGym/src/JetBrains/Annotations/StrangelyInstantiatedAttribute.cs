using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Marks a class that the injection framework creates by reflection (signals, bound
    /// services), so it counts as used although no code calls its constructor.
    /// </summary>
    [MeansImplicitUse(ImplicitUseKindFlags.InstantiatedNoFixedConstructorSignature)]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StrangelyInstantiatedAttribute : Attribute
    {
    }
}

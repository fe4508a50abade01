// Stand-in for StrangeIoC (strange.extensions.*): the attributes the game marks its classes with.
// They live in the global namespace because the game uses them without importing a namespace.
using System;

/// <summary>Marks a property or field the injector fills; the optional name picks a named binding.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
public class InjectAttribute : Attribute
{
    public InjectAttribute() { }
    public InjectAttribute(object name) { this.name = name; }
    public object name { get; }
}

/// <summary>Marks a method the injector calls once all injected members of the object are set.</summary>
[AttributeUsage(AttributeTargets.Method, Inherited = true)]
public class PostConstructAttribute : Attribute { }

/// <summary>Marks a class the implicit binder binds to itself as a singleton.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class ImplementsAttribute : Attribute { }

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

/// <summary>Marks a class the implicit binder binds as a singleton, to itself or to the given key.</summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class ImplementsAttribute : Attribute
{
    public ImplementsAttribute() { }
    public ImplementsAttribute(Type defaultInterface) { DefaultInterface = defaultInterface; }
    public Type DefaultInterface { get; }
}

/// <summary>Marks an interface with the class the implicit binder binds to it when no class claims it.</summary>
[AttributeUsage(AttributeTargets.Interface, Inherited = false)]
public class ImplementedByAttribute : Attribute
{
    public ImplementedByAttribute(Type defaultType) { DefaultType = defaultType; }
    public Type DefaultType { get; }
}

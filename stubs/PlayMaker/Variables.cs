// Stand-in for PlayMaker (HutongGames.PlayMaker): the named Fsm variables that hold and pass values between
// actions and the game, the variable store of an Fsm, and the attributes actions are annotated with.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public enum VariableType { Int }

    public abstract class NamedVariable
    {
        public string Name { get; set; }
        /// <summary>True while no value was given, as for a field left at "None" in the editor.</summary>
        public bool IsNone { get; set; } = true;
    }

    public class FsmVar<T> : NamedVariable
    {
        private T value;
        public T Value { get => value; set { this.value = value; IsNone = false; } }
    }

    public class FsmFloat : FsmVar<float> { }
    public class FsmInt : FsmVar<int> { }
    public class FsmBool : FsmVar<bool> { }
    public class FsmString : FsmVar<string> { }
    public class FsmVector3 : FsmVar<Vector3> { }
    public class FsmGameObject : FsmVar<GameObject> { }

    /// <summary>An array variable; its values are boxed in an object array.</summary>
    public class FsmArray : NamedVariable
    {
        public object[] Values { get; set; } = new object[0];
        public void Resize(int newLength) { var v = Values; Array.Resize(ref v, newLength); Values = v; }
    }

    /// <summary>The variables of one Fsm, by name.</summary>
    public class FsmVariables
    {
        private readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();

        public T Add<T>(string name, T variable) where T : NamedVariable { variable.Name = name; variables[name] = variable; return variable; }

        /// <summary>The variable with this name and type, or null.</summary>
        public T Find<T>(string name) where T : NamedVariable => variables.TryGetValue(name, out var v) ? v as T : null;

        /// <summary>The variable with this name and type; one is added when there is none yet.</summary>
        public T Get<T>(string name) where T : NamedVariable, new() => Find<T>(name) ?? Add(name, new T());

        public FsmFloat FindFsmFloat(string name) => Find<FsmFloat>(name);
        public FsmBool FindFsmBool(string name) => Find<FsmBool>(name);
        public FsmInt GetFsmInt(string name) => Get<FsmInt>(name);
        public FsmArray GetFsmArray(string name) => Get<FsmArray>(name);
    }

    /// <summary>Names the component type and menu path an action is meant for.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ActionTargetAttribute : Attribute
    {
        public Type ObjectType { get; }
        public string FieldName { get; }
        public ActionTargetAttribute(Type objectType, string fieldName = "") { ObjectType = objectType; FieldName = fieldName; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public string Text { get; }
        public TooltipAttribute(string text) { Text = text; }
    }

    /// <summary>Editor settings of an array variable field.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ArrayEditorAttribute : Attribute
    {
        public VariableType VariableType { get; }
        public string ElementName { get; }
        public int FixedSize { get; }
        public int MinSize { get; }
        public int MaxSize { get; }
        public ArrayEditorAttribute(VariableType variableType, string elementName = "", int fixedSize = 0, int minSize = 0, int maxSize = 65536)
        { VariableType = variableType; ElementName = elementName; FixedSize = fixedSize; MinSize = minSize; MaxSize = maxSize; }
    }
}

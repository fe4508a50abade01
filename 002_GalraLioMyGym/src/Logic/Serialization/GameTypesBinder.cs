using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// Server messages and another player's save come from outside, so only the game's own types,
    /// primitives, strings, nullables and generic collections of them may be named by their "$type".
    /// </summary>
    public sealed class GameTypesBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = base.BindToType(assemblyName, typeName);
            if (!IsAllowed(type))
                throw new JsonSerializationException($"Type {typeName} is not allowed.");
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray) return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
                return (type.Namespace == "System.Collections.Generic" || IsGameType(type)
                        || type.GetGenericTypeDefinition() == typeof(Nullable<>))
                       && type.GetGenericArguments().All(IsAllowed);
            return type.IsPrimitive || type == typeof(string) || IsGameType(type);
        }

        private static bool IsGameType(Type type)
        {
            var ns = type.Namespace ?? "";
            return ns.StartsWith("GalraLio", StringComparison.Ordinal)
                   || ns.StartsWith("GallaLin", StringComparison.Ordinal);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace GalraLio.MyGym.Utils
{
    /// <summary>
    /// Makes new types at run time: CreateType gives a public class with the given full name that
    /// derives from parent (object when null) and has a public parameterless constructor. Asking
    /// again for a name already made in the same module returns the same type.
    /// </summary>
    public static class TypeFactory
    {
        private static readonly Dictionary<string, ModuleBuilder> modules = new Dictionary<string, ModuleBuilder>();
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static Type CreateType(string fullName, Type parent, string moduleName)
        {
            lock (types)
            {
                var key = moduleName + "/" + fullName;
                if (types.TryGetValue(key, out var existing))
                {
                    return existing;
                }

                if (!modules.TryGetValue(moduleName, out var module))
                {
                    var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Dynamic" + moduleName), AssemblyBuilderAccess.Run);
                    module = assembly.DefineDynamicModule(moduleName);
                    modules.Add(moduleName, module);
                }

                var builder = module.DefineType(fullName, TypeAttributes.Public | TypeAttributes.Class, parent ?? typeof(object));
                builder.DefineDefaultConstructor(MethodAttributes.Public);
                var type = builder.CreateType();
                types.Add(key, type);
                return type;
            }
        }
    }
}

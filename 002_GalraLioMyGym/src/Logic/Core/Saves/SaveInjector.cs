using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// The save component classes by their SaveComponent name: those of this assembly, plus the
    /// ones addons register, so saves can carry the addons' parts too.
    /// </summary>
    public static class SaveInjector
    {
        private static readonly Dictionary<string, Type> components = typeof(IComponentSave).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && typeof(IComponentSave).IsAssignableFrom(t))
            .GroupBy(NameOf).ToDictionary(g => g.Key, g => g.First());

        public static void Register<T>() where T : IComponentSave
        {
            lock (components)
            {
                components[NameOf(typeof(T))] = typeof(T);
            }
        }

        /// <summary>
        /// The component class saved under name, or null.
        /// </summary>
        public static Type Find(string name)
        {
            lock (components)
            {
                return components.TryGetValue(name, out var type) ? type : null;
            }
        }

        public static string NameOf(Type type)
        {
            return type.GetCustomAttribute<SaveComponentAttribute>()?.Name ?? type.Name;
        }
    }
}

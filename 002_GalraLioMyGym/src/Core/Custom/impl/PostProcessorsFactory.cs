/*
 * Creates post-processors by type and caches each instance, so every config property naming the
 * same type shares one object.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Data.RemoteConfiguration;

namespace GalraLio.MyGym.Core.Custom.impl
{
    /// <summary>
    /// One instance per post-processor type (private nested types included).
    /// </summary>
    public class PostProcessorsFactory
    {
        private readonly Dictionary<Type, IConfigPostProcessor> instances = new Dictionary<Type, IConfigPostProcessor>();

        public IConfigPostProcessor Create(Type type)
        {
            if (!instances.TryGetValue(type, out var instance))
            {
                // Passing true allows non-public constructors. The cast throws
                // InvalidCastException for a type that does not implement IConfigPostProcessor.
                instance = (IConfigPostProcessor) Activator.CreateInstance(type, true);
                instances[type] = instance;
            }

            return instance;
        }
    }
}

/*
 * Fills a configurable object from remote configuration. Reflection picks every instance property,
 * public or not, that carries ConfigPropertyAttribute, including an inherited one. FillerFactory
 * builds a setter delegate for each property, and that delegate is applied to the object.
 * Afterwards the PostProcessorsFactory runs the post-processor named on each property, so both
 * factories must be set before Fill is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalraLio.MyGym.Core.Custom.impl;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// Fills every [ConfigProperty] member of an object from the fetched configs, then runs the
    /// post-processors, so a post-processor sees all members of its object filled.
    /// </summary>
    public class ConfigTypeFiller
    {
        public ConfigPropertyFillerFactory FillerFactory { get; set; }

        public PostProcessorsFactory PostProcessorsFactory { get; set; }

        public void Fill(object configurable)
        {
            // Only properties are scanned; fields carrying the attribute are never filled. ToList
            // keeps the list for both passes.
            var members = configurable.GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(pi => new KeyValuePair<PropertyInfo, ConfigPropertyAttribute>(
                    pi, pi.GetCustomAttribute<ConfigPropertyAttribute>(true)))
                .Where(p => p.Value != null)
                .ToList();

            foreach (var member in members)
            {
                // A filler failure is not caught, so it aborts Fill before any post-processor
                // runs.
                FillerFactory.Create(member.Key, member.Value)(configurable);
            }

            foreach (var member in members.Where(p => p.Value.PostProcessor != null))
            {
                // Each post-processor is guarded on its own: a failure is logged with the config
                // key and the rest still run.
                try
                {
                    PostProcessorsFactory.Create(member.Value.PostProcessor).Process(configurable, member.Key);
                }
                catch (Exception e)
                {
                    Debug.LogError($"Post-processing config '{member.Value.Key}' failed: {e}");
                }
            }
        }
    }
}

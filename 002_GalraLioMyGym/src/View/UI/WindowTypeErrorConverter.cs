using System;
using System.Linq;
using Newtonsoft.Json;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Reads a window type from its class name in config JSON, ignoring case (the feature configs
    /// arrive lowercased) and an optional "WindowType" suffix. A name that matches no window type
    /// reads as NoWindow instead of failing, so one bad entry does not spoil the whole config.
    /// </summary>
    public class WindowTypeErrorConverter : JsonConverter
    {
        private const string Suffix = "WindowType";

        private static readonly Type[] WindowTypes = typeof(WindowType).Assembly.GetTypes()
            .Where(type => type.IsSubclassOf(typeof(WindowType)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            .ToArray();

        public override bool CanConvert(Type objectType)
        {
            return typeof(WindowType).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var name = reader.Value as string;
            var type = string.IsNullOrEmpty(name) ? null : WindowTypes.FirstOrDefault(candidate => Matches(candidate.Name, name));
            if (type == null)
            {
                Debug.LogError($"Unknown window type '{name}' in config");
                return new NoWindow();
            }
            return Activator.CreateInstance(type);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value?.GetType().Name);
        }

        private static bool Matches(string typeName, string name)
        {
            return string.Equals(typeName, name, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(typeName, name + Suffix, StringComparison.OrdinalIgnoreCase);
        }
    }
}

// Stand-in for the Unity engine: reads a ScriptableObject asset from JSON the way the engine's
// serializer fills it (public fields and [SerializeField] private fields). A reference to another
// asset (a field of an engine object type) is written as its Resources path and loaded from there.
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class AssetSerializer
    {
        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var props = new System.Collections.Generic.List<JsonProperty>();
                for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Readonly fields pass this filter, though Unity never serializes them.
                        // [FormerlySerializedAs] is not read, so a value stored under a field's
                        // old name is skipped.
                        if (f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                        if (props.Any(p => p.PropertyName == f.Name)) continue;
                        var p = CreateProperty(f, memberSerialization);
                        p.Readable = p.Writable = true;
                        props.Add(p);
                    }
                return props;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                var c = base.CreateContract(objectType);
                // Any concrete non-engine class is built this way, even without [Serializable],
                // which Unity requires before it serializes a custom class's fields.
                if (c is JsonObjectContract oc && !typeof(Object).IsAssignableFrom(objectType) && oc.DefaultCreator == null && !objectType.IsAbstract)
                    oc.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                return c;
            }
        }

        /// <summary>Reads an asset reference: a Resources path string, or null.</summary>
        private sealed class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.String) return Resources.Load((string)reader.Value, objectType);
                if (reader.TokenType != JsonToken.Null) Newtonsoft.Json.Linq.JToken.Load(reader);
                return null;
            }
        }

        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new AssetReferenceConverter() },
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static ScriptableObject LoadScriptableObject(string json, Type type, string name)
        {
            var so = ScriptableObject.CreateUnawoken(type);
            so.name = name;
            JsonConvert.PopulateObject(json, so, Settings);
            so.Awaken();
            return so;
        }
    }
}

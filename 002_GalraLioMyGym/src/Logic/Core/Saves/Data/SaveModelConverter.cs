/*
 * Turns a SaveModel into one flat JSON object and back. Writing puts the header first, then each
 * component under the name SaveInjector gives its runtime type. Each component is serialized as
 * that runtime type, so fields of derived classes are kept. Reading loads the whole object, maps
 * each other property name back to a type through SaveInjector.Find and collects the components in
 * the order the JSON lists them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
    /// <summary>
    /// Writes a SaveModel as one object: "header", then each component under its SaveComponent
    /// name. Reading skips names no component class (see SaveInjector) carries.
    /// </summary>
    public class SaveModelConverter : JsonConverter
    {
        private const string HeaderKey = "header";

        public override bool CanConvert(Type objectType)
        {
            // Matches the exact SaveModel type only, not subclasses.
            return objectType == typeof(SaveModel);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var model = (SaveModel)value;
            writer.WriteStartObject();
            writer.WritePropertyName(HeaderKey);
            serializer.Serialize(writer, model.Header);
            foreach (var component in model.Components)
            {
                writer.WritePropertyName(SaveInjector.NameOf(component.GetType()));
                serializer.Serialize(writer, component, component.GetType());
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // A JSON null gives a null model rather than an empty one.
                return null;
            }

            var json = JObject.Load(reader);
            // A missing header gives a null header rather than an error.
            var header = json[HeaderKey]?.ToObject<SerializationHeader>(serializer);
            var components = new List<IComponentSave>();
            foreach (var property in json.Properties().Where(p => p.Name != HeaderKey))
            {
                var type = SaveInjector.Find(property.Name);
                // An unknown name is skipped with a warning rather than failing the load, so a
                // save holding extra components still reads.
                if (type != null)
                {
                    components.Add((IComponentSave)property.Value.ToObject(type, serializer));
                }
                else
                {
                    GalraLio.Debug.LogWarning($"Unknown save component '{property.Name}' skipped");
                }
            }
            // The model keeps only the known components, so writing it back drops the skipped
            // ones.
            return new SaveModel(header, components);
        }
    }
}

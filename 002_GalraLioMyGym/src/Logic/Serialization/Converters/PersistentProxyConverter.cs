/*
 * Stores an object whose type is marked with PersistentProxyAttribute by writing only the value of
 * the named field. It rebuilds the object by reading that value and putting it back into the field
 * of a fresh or existing instance. Both directions find the attribute and the field by reflection
 * on every call, public or not. They throw InvalidOperationException when the attribute has no
 * name or the field does not exist. CanConvert claims any type carrying the attribute without
 * checking the name.
 */
using System;
using System.Reflection;

using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    /// <summary>
    /// Json converter which serializes and deserializes an instance of another class marked with <see cref="PersistentProxyAttribute"/>.
    /// </summary>
    public class PersistentProxyConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Get type of 'value'
            Type type = value.GetType();

            // Find 'PersistentProxy' attribute, get proxy object
            PersistentProxyAttribute proxyAttribute = Attribute.GetCustomAttribute(type, typeof(PersistentProxyAttribute), true) as PersistentProxyAttribute;
            if (proxyAttribute != null && proxyAttribute.persistentFieldName != null && proxyAttribute.persistentFieldName != string.Empty)
            {
                FieldInfo proxyField = type.GetField(proxyAttribute.persistentFieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                if (proxyField != null)
                {
                    // Serialize the proxy object
                    object proxyValue = proxyField.GetValue(value);
                    // A null field value is written only when the serializer's NullValueHandling
                    // is Include; otherwise nothing is written for this object.
                    if (proxyValue != null || serializer.NullValueHandling == NullValueHandling.Include)
                    {
                        // The field value goes through the same serializer, so its own converters,
                        // settings and context apply to it.
                        serializer.Serialize(writer, proxyValue);
                    }
                }
                else
                {
                    throw new InvalidOperationException(string.Format("{0}: Object of type \"{1}\" is missing field named \"{2}\".", GetType().Name, type.Name, proxyAttribute.persistentFieldName));
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("{0}: Missing [PersistentData] attribute or PersistentDataAttribute.persistentFieldName field is empty string.", GetType().Name));
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {

            // Reading looks up the attribute on the declared objectType, not on a runtime value,
            // so the target type itself or one of its bases must carry it.
            PersistentProxyAttribute proxyAttribute = Attribute.GetCustomAttribute(objectType, typeof(PersistentProxyAttribute), true) as PersistentProxyAttribute;
            if (proxyAttribute != null && proxyAttribute.persistentFieldName != null && proxyAttribute.persistentFieldName != string.Empty)
            {
                FieldInfo proxyField = objectType.GetField(proxyAttribute.persistentFieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                if (proxyField != null)
                {
                    // The stored value must be a JSON object; arrays, primitives and null are
                    // rejected here.
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        // Deserialize an object.
                        object proxyObject = serializer.Deserialize(reader, proxyField.FieldType);

                        // Assign object to persistent field
                        object hostObject = (existingValue != null) ? existingValue : Activator.CreateInstance(objectType);
                        // For a struct host the boxed copy is changed and returned, so the result
                        // carries the new field value.
                        proxyField.SetValue(hostObject, proxyObject);

                        return hostObject;
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format("{0}: Object expected as a value of property named \"{1}\" when reading object of type \"{2}\".", GetType().Name, proxyAttribute.persistentFieldName, objectType.Name));
                    }
                }
                else
                {
                    throw new InvalidOperationException(string.Format("{0}: Object of type \"{1}\" is missing field named \"{2}\".", GetType().Name, objectType.Name, proxyAttribute.persistentFieldName));
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("{0}: Missing [PersistentData] attribute or PersistentDataAttribute.persistentFieldName field is empty string.", GetType().Name));
            }
        }

        public override bool CanConvert(System.Type objectType)
        {
            return Attribute.IsDefined(objectType, typeof(PersistentProxyAttribute));
        }
    }
}

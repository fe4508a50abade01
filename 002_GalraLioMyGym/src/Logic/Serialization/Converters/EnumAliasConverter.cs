/*
 * Reads enum values that may be stored under alias strings, and hands all other enum work to the
 * DefaultEnumConverter of the ISaveGameConverterProvider set as the serializer's context object.
 * CanConvert claims an enum type only when one of its public fields carries a non-empty
 * EnumAliasAttribute. ReadJson then checks the string token against each alias before falling back
 * to the default converter. WriteJson always delegates, so aliases are only read, never written.
 * Both reading and writing throw unless the context is such a provider.
 */
using System;
using System.Reflection;

using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    public class EnumAliasConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writing needs the provider; a missing or different context object falls through to
            // the exception at the end.
            if (serializer.Context.Context != null)
            {
                ISaveGameConverterProvider provider = serializer.Context.Context as ISaveGameConverterProvider;
                if (provider != null)
                {
                    if (value.GetType().IsEnum)
                    {
                        provider.DefaultEnumConverter.WriteJson(writer, value, serializer);
                        return;
                    }
                    else
                    {
                        throw new JsonWriterException(string.Format("Passed value is not an enum type: {0}", value.GetType().FullName));
                    }
                }
            }

            throw new JsonWriterException("JsonSerializer context object is not an ISaveGameConverterProvider.");
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (serializer.Context.Context != null)
            {
                ISaveGameConverterProvider provider = serializer.Context.Context as ISaveGameConverterProvider;
                if (provider != null)
                {
                    // Only string tokens are accepted, so a JSON null or a number for an aliased
                    // enum throws here rather than reaching the default converter.
                    if (reader.TokenType != JsonToken.String)
                    {
                        throw new JsonReaderException(string.Format("Unexpected JSON token type: {0}.", reader.TokenType));
                    }

                    if (!objectType.IsEnum)
                    {
                        throw new JsonReaderException(string.Format("Object type '{0}' is not an enum type!", objectType.FullName));
                    }

                    // Let's see if we have a value that matches any of our aliases.
                    // Load aliases
                    FieldInfo[] fieldInfos = objectType.GetFields();
                    // Alias matching is case-sensitive and returns the first member whose alias
                    // equals the text, parsed by its field name. For example, with Foo marked
                    // [EnumAlias("bar")], reading "bar" yields Foo, while "Foo" matches no alias
                    // and goes to the default converter.
                    foreach (FieldInfo fieldInfo in fieldInfos)
                    {
                        EnumAliasAttribute alias = Attribute.GetCustomAttribute(fieldInfo, typeof(EnumAliasAttribute), true) as EnumAliasAttribute;
                        if (alias != null && alias.Alias != null && alias.Alias != string.Empty)
                        {
                            if ((reader.Value as string) == alias.Alias)
                            {
                                return Enum.Parse(objectType, fieldInfo.Name);
                            }
                        }
                    }

                    // If we have aliases but none matches, we use the default mapping.
                    return provider.DefaultEnumConverter.ReadJson(reader, objectType, existingValue, serializer);
                }
            }
            throw new JsonReaderException("JsonSerializer context object is not an ISaveGameConverterProvider.");
        }

        public override bool CanConvert(System.Type objectType)
        {
            // Non-enum types and enums without any non-empty alias are left to other converters.
            if (objectType.IsEnum)
            {
                // Load aliases
                FieldInfo[] fieldInfos = objectType.GetFields();
                foreach (FieldInfo fieldInfo in fieldInfos)
                {
                    EnumAliasAttribute alias = Attribute.GetCustomAttribute(fieldInfo, typeof(EnumAliasAttribute), true) as EnumAliasAttribute;
                    if (alias != null && alias.Alias != null && alias.Alias != string.Empty)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}

/*
 * Stores an EstateType as its integer id. On reading, it turns the id back into the shared
 * instance returned by the EstateTypeProvider of the ISaveGameConverterProvider set as the
 * serializer's context object.
 */
using Newtonsoft.Json;

using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    /// <summary>
    /// Newtonsoft Json converter for <see cref="EstateType"/> objects.
    /// </summary>
    public class EstateTypeJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null reference, or any value that is not an EstateType, is written as JSON null.
            EstateType estateType = value as EstateType;
            if (estateType != null)
            {
                writer.WriteValue(estateType.id);
            }
            else
            {
                writer.WriteNull();
            }
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Integer)
            {
                // An id outside the int range makes Convert.ToInt32 throw an OverflowException
                // before the context is checked.
                int id = System.Convert.ToInt32(reader.Value);
                if (serializer.Context.Context != null)
                {
                    ISaveGameConverterProvider provider = serializer.Context.Context as ISaveGameConverterProvider;
                    if (provider != null)
                    {
                        // An id the provider does not know throws instead of returning null, so a
                        // null result means only that the JSON held null.
                        EstateType estateType = provider.EstateTypeProvider.GetEstateType(id);
                        if (estateType != null)
                        {
                            return estateType;
                        }
                        else
                        {
                            throw new JsonReaderException(string.Format("Cannot find Estate Type with id: {0}.", id));
                        }
                    }
                }

                throw new JsonReaderException(string.Format("Wrong serializer context: {0}.", serializer.Context.Context));
            }
            else if ((reader.TokenType == JsonToken.Null))
            {
                return null;
            }

            // Strings and every other token kind are rejected.
            throw new JsonReaderException(string.Format("Unexpected token type: {0}.", reader.TokenType));
        }

        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(GalraLio.MyGym.Data.Estate.EstateType);
        }
    }
}

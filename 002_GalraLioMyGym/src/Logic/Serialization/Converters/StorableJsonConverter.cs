/*
 * Stores a StorableType as its Id and reads a JSON string back into a StorableType through
 * Storable.AsStorableType.
 */
using Newtonsoft.Json;

using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    /// <summary>
    /// Newtonsoft Json converter for <see cref="StorableType"/> objects.
    /// </summary>
    public class StorableJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
			StorableType storableType = (StorableType)value;
			writer.WriteValue(storableType.Id);
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
			// JSON null reads as null, a string is converted, and every other token throws.
			if ((reader.TokenType == JsonToken.Null))
			{
				return null;
			}
			else if (reader.TokenType == JsonToken.String)
			{
				// Whatever AsStorableType returns for the text is passed on without a further
				// check.
				return Storable.AsStorableType((string)reader.Value);
			}

			throw new JsonReaderException(string.Format("Unexpected token type: {0}.", reader.TokenType));
		}

        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(GalraLio.MyGym.Data.Exercise);
        }
    }
}

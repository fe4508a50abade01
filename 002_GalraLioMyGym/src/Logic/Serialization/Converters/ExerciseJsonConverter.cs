/*
 * Writes an Exercise as its integer id and reads it back by looking that id up through the
 * ExerciseProvider of the ISaveGameConverterProvider held in the serializer's context. As a
 * result, loaded data points at the provider's existing instances.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    public class ExerciseJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Exercise exercise = value as Exercise;
            if (exercise != null)
            {
                writer.WriteValue(exercise.id);
            }
            else
            {
                writer.WriteNull();
            }
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The context is needed only for integer ids; a JSON null reads as null even without a
            // provider.
            if (reader.TokenType == JsonToken.Integer)
            {
                int id = System.Convert.ToInt32(reader.Value);
                if (serializer.Context.Context != null)
                {
                    ISaveGameConverterProvider provider = serializer.Context.Context as ISaveGameConverterProvider;
                    if (provider != null)
                    {
                    	// An unknown id throws rather than yielding null.
                    	Exercise exercise = provider.ExerciseProvider.GetExercise(id);
                        if (exercise != null)
                        {
                            return exercise;
                        }
                        else
                        {
                            throw new JsonReaderException(string.Format("Cannot find Exercise with id: {0}.", id));
                        }
                    }
                }

                // A missing context, or one that is not an ISaveGameConverterProvider, ends here
                // with the context object named in the message.
                throw new JsonReaderException(string.Format("Wrong serializer context: {0}.", serializer.Context.Context));
            }
            else if ((reader.TokenType == JsonToken.Null))
            {
                return null;
            }

            // Any other token, such as a string id, throws.
            throw new JsonReaderException(string.Format("Unexpected token type: {0}.", reader.TokenType));
        }

        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(GalraLio.MyGym.Data.Exercise);
        }
    }
}

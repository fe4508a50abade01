/*
 * Holds two Json.NET converters. MessageJsonConverter reads a message object, picks the concrete
 * Message subclass from its "type" field and deserializes the whole object as that class; it
 * cannot write. CurrenciesListJsonConverter writes a currency list as an array of type-and-amount
 * objects and reads such arrays back into Coins, Platinum or FitBucks instances.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalraLio.MyGym.Network.Messages
{
	public class MessageJsonConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
			JsonSerializer serializer)
		{
			var obj = JObject.Load(reader);
			var type = obj["type"];
			// The object goes back to text and is parsed again as the subclass. CanConvert matches
			// only the exact Message type, so that parse does not return here.
			var json = obj.ToString();
			switch (type.Value<string>())
			{
				case "EquipmentBroken":
					return JsonConvert.DeserializeObject<EquipmentBrokenMessage>(json);

				case "EquipmentFixed":
					return JsonConvert.DeserializeObject<EquipmentFixedMessage>(json);

				case "NewsMessage":
					return JsonConvert.DeserializeObject<NewsMessage>(json);

				default:
					// An unknown type name fails the whole read.
					throw new Exception("Bad message type");
			}
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(Message);
		}
	}

	public class CurrenciesListJsonConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var list = (System.Collections.Generic.List<Logic.Currencies.ICurrency>)value;

			writer.WriteStartArray();

			foreach (var item in list)
			{
				writer.WriteStartObject();

				writer.WritePropertyName("type");
				// The type is written as its ToString text and must match one of the ReadJson
				// cases to read back.
				serializer.Serialize(writer, item.Type.ToString());

				writer.WritePropertyName("amount");
				serializer.Serialize(writer, item.Amount);

				writer.WriteEndObject();
			}

			writer.WriteEndArray();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var result = new System.Collections.Generic.List<Logic.Currencies.ICurrency>();

			foreach (var item in JArray.ReadFrom(reader).ToList())
			{
				// Accepts the lowercase key written by WriteJson or its capitalised form.
				var type = item.Value<string>("type") ?? item.Value<string>("Type");

				switch (type)
				{
					case "Coins":
						// Coins are built from the amount field directly, while Platinum and
						// FitBucks go through default deserialization of the item's JSON.
						result.Add(Logic.Currencies.Coins.Create(item.Value<int>("amount")));
						break;
					case "Platinum":
						result.Add(JsonConvert.DeserializeObject<Logic.Currencies.Platinum>(item.ToString()));
						break;
					case "FitBucks":
						result.Add(JsonConvert.DeserializeObject<Logic.Currencies.FitBucks>(item.ToString()));
						break;
					default:
						throw new Exception("Bad currency type");
				}
			}
			return result;
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(System.Collections.Generic.List<Logic.Currencies.ICurrency>);
		}
	}
}

/*
 * Converts between SaveModel and JObject with Json.NET. Both directions use a serializer built
 * fresh on each call and configured with game-specific contract resolution, type binding,
 * reference resolution and converters.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.Utils;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Parsers
{
	public class SaveParser : ISaveParser
	{
		public SaveModel FromJson (JObject json)
		{
			// A null input gives a null model instead of an exception.
			if (json == null)
			{
				return null;
			}
			return json.ToObject<SaveModel>(CreateSerializer ());
		}


		public JObject ToJson (SaveModel saveModel)
		{
			return JObject.FromObject(saveModel, CreateSerializer());
		}


		private JsonSerializer CreateSerializer ()
		{
			// The SaveGameConverter is passed as the streaming context's additional object.
			// Converters and serialization callbacks can read it from the context.
			var context = new StreamingContext(StreamingContextStates.File | StreamingContextStates.Persistence, new SaveGameConverter() );
			var result = JsonSerializer.Create(new JsonSerializerSettings
			{
				ContractResolver = SaveGameContractResolver.Instance,
				Context = context
			});

			// The binder controls how $type names map to game types, using the save-game type
			// mapping.
			result.Binder = new SaveGameSerializationBinder ( new GameTypesBinder (), GalraLio.MyGym.Data.Serialization.saveGameTypeMapping );
			result.ReferenceResolver = new SimpleReferenceResolver ();

			result.Converters.Add(new SaveModelConverter () );
			result.Converters.Add(new CurrencyTypeErrorConverter());
			result.Converters.Add(new ShopItemTypeErrorConverter());

			result.Converters.Add(new StringEnumConverter());
			// With Auto, a $type entry is written only when the runtime type differs from the
			// declared type. For example, each concrete component in a List<IComponentSave> gets
			// one, so it can be rebuilt on load.
			result.TypeNameHandling = TypeNameHandling.Auto;
			result.TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

			return result;
		}
	}
}

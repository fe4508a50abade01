/*
 * Json.NET contract resolver with a lazily created shared instance. It gives any type marked with
 * PersistentProxyAttribute, inherited marks included, a PersistentProxyConverter, unless the type
 * already declares a JsonConverterAttribute. All other types get the default contract.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using GalraLio.MyGym.Logic.Serialization.Converters;
using JsonConverter = Newtonsoft.Json.JsonConverter;

namespace GalraLio.MyGym.Logic.Serialization
{
	public class SaveGameContractResolver : DefaultContractResolver
	{
		private static SaveGameContractResolver _instance;

		public static IContractResolver Instance
		{
			get { return _instance ?? (_instance = new SaveGameContractResolver()); }
		}

		protected override JsonContract CreateContract(System.Type objectType)
		{
			if (System.Attribute.IsDefined(objectType, typeof (PersistentProxyAttribute), true) &&
			    !System.Attribute.IsDefined(objectType, typeof (JsonConverterAttribute), true))
			{
				var result = base.CreateContract(objectType);
				result.Converter = new PersistentProxyConverter();
				return result;
			}

			return base.CreateContract(objectType);
		}
	}
}

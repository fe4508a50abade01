using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.DataProcessing.CSV;

namespace GalraLio.MyGym.Core.Custom.impl
{
    /// <summary>
    /// Makes the action that fills one config property from the value under the attribute's key:
    /// a string property takes the text as is; [ConfigJsonProperty] reads JSON (through the
    /// property's [JsonConverter] when it has one); [ConfigProperty] reads CSV rows into an array
    /// or list, or into a dictionary keyed by the first column, or by a composite key type with
    /// its own columns.
    /// </summary>
    public class ConfigPropertyFillerFactory
    {
        public BackedUpConfigApplier ConfigApplier { get; set; }

        public Parser Parser { get; set; }

        public Action<object> Create(PropertyInfo property, ConfigPropertyAttribute attribute)
        {
            var type = property.PropertyType;
            var converter = property.GetCustomAttribute<JsonConverterAttribute>();
            Func<string, object> parse;
            if (type == typeof(string))
            {
                parse = value => value;
            }
            else if (attribute is ConfigJsonPropertyAttribute && converter != null)
            {
                var settings = new JsonSerializerSettings
                {
                    Converters = { (JsonConverter) Activator.CreateInstance(converter.ConverterType) },
                };
                parse = value => JsonConvert.DeserializeObject(value, type, settings);
            }
            else if (attribute is ConfigJsonPropertyAttribute)
            {
                parse = value => Call("ParseJson", value, type);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var args = type.GetGenericArguments();
                var composite = !(args[0].IsPrimitive || args[0].IsEnum || args[0] == typeof(string));
                parse = value => Call(composite ? "ParseStringToDictionaryWithCompositeKey" : "ParseStringToDictionary", value, args);
            }
            else
            {
                var row = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                parse = value => ToArrayIfNeeded((IList) Call("ParseStringToObjects", value, row), type);
            }

            return container => ConfigApplier.Apply(attribute.Key, value => property.SetValue(container, parse(value)));
        }

        private object Call(string method, string value, params Type[] typeArguments)
        {
            try
            {
                return typeof(Parser).GetMethod(method).MakeGenericMethod(typeArguments).Invoke(Parser, new object[] { value });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static object ToArrayIfNeeded(IList rows, Type type)
        {
            if (!type.IsArray)
            {
                return rows;
            }

            var array = Array.CreateInstance(type.GetElementType(), rows.Count);
            rows.CopyTo(array, 0);
            return array;
        }
    }
}

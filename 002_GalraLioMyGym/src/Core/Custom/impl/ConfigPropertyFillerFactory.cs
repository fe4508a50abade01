using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.DataProcessing.CSV;

namespace GalraLio.MyGym.Core.Custom.impl
{
    /// <summary>
    /// Makes the action that fills one config property: the value under the attribute's key is
    /// taken as is (string), parsed as JSON ([ConfigJsonProperty]) or as CSV rows ([ConfigProperty])
    /// into the property's type. CSV goes to an array or list of rows, or to a dictionary keyed by a column (a key
    /// type with its own columns is a composite key).
    /// </summary>
    public class ConfigPropertyFillerFactory
    {
        public BackedUpConfigApplier ConfigApplier { get; set; }

        public Parser Parser { get; set; }

        public Action<object> Create(PropertyInfo property, ConfigPropertyAttribute attribute)
        {
            var type = property.PropertyType;
            Func<string, object> parse;
            var converter = property.GetCustomAttribute<JsonConverterAttribute>();
            if (type == typeof(string))
            {
                parse = value => value;
            }
            else if (attribute is ConfigJsonPropertyAttribute && converter != null)
            {
                // A converter on the property applies to the value or to its items.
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
                parse = value => Convert(Call(composite
                    ? "ParseStringToDictionaryWithCompositeKey"
                    : "ParseStringToDictionary", value, args), type);
            }
            else
            {
                var row = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                parse = value => Convert(Call("ParseStringToObjects", value, row), type);
            }

            return container => ConfigApplier.Apply(attribute.Key, value => property.SetValue(container, parse(value)));
        }

        private object Call(string method, string value, params Type[] typeArguments)
        {
            var generic = typeof(Parser).GetMethods()
                .First(m => m.Name == method && m.IsGenericMethodDefinition
                    && m.GetGenericArguments().Length == typeArguments.Length);
            var parameters = generic.GetParameters();
            var arguments = parameters.Select((p, i) => i == 0 ? value : p.DefaultValue).ToArray();
            try
            {
                return generic.MakeGenericMethod(typeArguments).Invoke(Parser, arguments);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        /// <summary>
        /// Turns the parser's result into the property's collection type.
        /// </summary>
        private static object Convert(object parsed, Type type)
        {
            if (parsed == null || type.IsInstanceOfType(parsed))
            {
                return parsed;
            }

            var items = ((IEnumerable) parsed).Cast<object>().ToList();
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (var i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }

                return array;
            }

            var collection = Activator.CreateInstance(type);
            if (collection is IDictionary dictionary)
            {
                foreach (var item in items)
                {
                    var itemType = item.GetType();
                    dictionary[itemType.GetProperty("Key").GetValue(item)] = itemType.GetProperty("Value").GetValue(item);
                }
            }
            else
            {
                foreach (var item in items)
                {
                    ((IList) collection).Add(item);
                }
            }

            return collection;
        }
    }
}

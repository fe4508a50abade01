/*
 * Json.NET converters that let a save load despite enum values this build does not define: any
 * such name or number becomes a per-enum fallback with a logged warning, and values are written by
 * name. The two concrete classes only choose the fallback.
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
    /// <summary>
    /// Reads an enum by name or number and gives Fallback for a value this build doesn't know
    /// (a save from another build), instead of failing the whole save; writes the name.
    /// </summary>
    public abstract class EnumErrorConverter<T> : JsonConverter where T : struct, Enum
    {
        protected abstract T Fallback { get; }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(T) || objectType == typeof(T?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // Null into a plain enum becomes Fallback, while a nullable T? stays null.
                return objectType == typeof(T) ? (object)Fallback : null;
            }

            var text = Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            // IsDefined is needed because TryParse accepts any integer text: "42" parses even when
            // no member has that value. InvariantCulture keeps numeric tokens as plain digits.
            if (Enum.TryParse(text, out T result) && Enum.IsDefined(typeof(T), result))
            {
                return result;
            }

            GalraLio.Debug.LogWarning($"Unknown {typeof(T).Name} '{text}' in save, using {Fallback}");
            return Fallback;
        }
    }

    public class CurrencyTypeErrorConverter : EnumErrorConverter<CurrencyType>
    {
        protected override CurrencyType Fallback => CurrencyType.None;
    }

    public class ShopItemTypeErrorConverter : EnumErrorConverter<ShopItemType>
    {
        protected override ShopItemType Fallback => ShopItemType.Unknown;
    }
}

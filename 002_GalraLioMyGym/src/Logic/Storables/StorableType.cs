/*
 * Abstract base for storable kinds, each identified only by its string Id. UnknownStorable marks
 * lookups that failed. StorableTypeConverter turns a value into its Id and turns a string back
 * into a value through Storable.AsStorableType, so the result is the one registered instance for
 * that id. An id that is not registered comes back as the shared Unknown sentinel, and converting
 * that back gives "None" rather than the original string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Serialization.Converters;

namespace GalraLio.MyGym.Logic.Storables
{
    [TypeConverter(typeof(StorableTypeConverter))]
    [JsonConverter(typeof(StorableJsonConverter))]
    public abstract class StorableType
    {
        public abstract string Id { get; }

        /// <summary>
        /// Only UnknownStorable overrides this, so every registered concrete type reports false.
        /// </summary>
        public virtual bool IsUnknown => false;

        /// <summary>
        /// Just the negation of IsUnknown, so only unknown storables are inactive.
        /// </summary>
        public bool IsActive => !IsUnknown;
    }

    public class UnknownStorable : StorableType
    {
        public override string Id { get; }
        
        public override bool IsUnknown => true;
        
        /// <summary>
        /// The id is kept exactly as given; the factory never registers instances of this class.
        /// </summary>
        public UnknownStorable(string id)
        {
            Id = id;
        }
    }

    public class StorableTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var str = (string) value;
            // The lookup goes through the static factory, so an unregistered or null string yields
            // Storable.Unknown instead of throwing.
            return Storable.AsStorableType(str);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var storableType = (StorableType) value;
            // Writes only the Id, which ConvertFrom uses to find the same registered instance
            // again.
            return storableType.Id;
        }
    }
}

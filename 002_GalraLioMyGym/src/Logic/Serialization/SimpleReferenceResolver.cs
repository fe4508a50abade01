/*
 * Keeps a one-to-one map between reference id strings and objects, handing out ids while writing
 * and recording ids from the JSON while reading. The context argument is ignored by every method.
 */
using System.Globalization;
using Newtonsoft.Json.Serialization;
using GalraLio.MyGym.Core.Collections;

namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// Simple implementation of Json.NET <see cref="IReferenceResolver"/>.
    /// </summary>
    public class SimpleReferenceResolver : IReferenceResolver
    {
        private BiDictionaryOneToOne<string, object> mappings;
        private int _referenceCount;

        public SimpleReferenceResolver()
        {
            mappings = new BiDictionaryOneToOne<string, object>();
        }

        public object ResolveReference(object context, string reference)
        {
            object value;
            // The found flag is ignored, so an unknown id returns whatever TryGetByFirst leaves in
            // its out parameter.
            mappings.TryGetByFirst(reference, out value);
            return value;
        }

        public string GetReference(object context, object value)
        {
            string reference;
            if (!mappings.TryGetBySecond(value, out reference))
            {
                // Ids are consecutive integers in invariant culture: the first new object gets
                // "1", the next gets "2", and an object seen before keeps its id.
                _referenceCount++;
                reference = _referenceCount.ToString(CultureInfo.InvariantCulture);
                mappings.Add(reference, value);
            }

            return reference;
        }

        public void AddReference(object context, string reference, object value)
        {
            mappings.Add(reference, value);
        }

        public bool IsReferenced(object context, object value)
        {
            string reference;
            return mappings.TryGetBySecond(value, out reference);
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace GalraLio.MyGym.DataProcessing.CSV
{
    /// <summary>
    /// Reads the game's tables. CSV text: the first non-empty line holds the column headers, each
    /// further non-empty line is a row; cells are comma separated, and a cell in double quotes may
    /// hold commas, line breaks and doubled quotes (""). A row fills a new object member by member
    /// (see CSVNameAttribute); empty cells leave the member as the constructor set it.
    /// Cell values: numbers in invariant culture, bool as true/false or a number (non-zero is
    /// true), enums by name (any case) or number, TimeSpan as [d.]hh:mm[:ss] or a number of
    /// seconds, other types through their TypeConverter from string (e.g. StorableType).
    /// </summary>
    public class Parser
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The rows of a CSV text. With trimValues, spaces around each cell are removed.
        /// </summary>
        public IEnumerable<CsvData> ParseString(string data, bool trimValues)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            var records = ReadRecords(data, trimValues);
            if (records.Count == 0) return new List<CsvData>();
            var headers = records[0].Select(header => header.Trim()).ToArray();
            return records.Skip(1).Select(values => new CsvData(headers, values)).ToList();
        }

        /// <summary>One object per row.</summary>
        public List<T> ParseStringToObjects<T>(string data)
        {
            var rows = ParseString(data, true).ToList();
            var columns = MapColumns(typeof(T), rows);
            return rows.Select(row => (T) Fill(typeof(T), row, columns)).ToList();
        }

        /// <summary>
        /// One object per row, keyed by the row's first cell; rows with an empty first cell are
        /// skipped, and a later row with the same key replaces the earlier one.
        /// </summary>
        public Dictionary<TKey, TValue> ParseStringToDictionary<TKey, TValue>(string data)
        {
            var rows = ParseString(data, true).ToList();
            var columns = MapColumns(typeof(TValue), rows);
            var result = new Dictionary<TKey, TValue>();
            foreach (var row in rows)
            {
                var key = row[0];
                if (string.IsNullOrEmpty(key)) continue;
                result[(TKey) ConvertValue(key, typeof(TKey))] = (TValue) Fill(typeof(TValue), row, columns);
            }
            return result;
        }

        /// <summary>
        /// One object per row, keyed by a TKey filled from the same row by TKey's own columns
        /// (e.g. RoomExpandInfo.Key from "Expand Level" and "Room Name"); a later row with the same
        /// key replaces the earlier one.
        /// </summary>
        public Dictionary<TKey, TValue> ParseStringToDictionaryWithCompositeKey<TKey, TValue>(string data)
        {
            var rows = ParseString(data, true).ToList();
            var keyColumns = MapColumns(typeof(TKey), rows);
            var valueColumns = MapColumns(typeof(TValue), rows);
            var result = new Dictionary<TKey, TValue>();
            foreach (var row in rows)
            {
                result[(TKey) Fill(typeof(TKey), row, keyColumns)] = (TValue) Fill(typeof(TValue), row, valueColumns);
            }
            return result;
        }

        public T ParseJson<T>(string data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            // Triggers in the tables (offer and offerwall conditions) are named by "$type" as in saves.
            var serializer = JsonSerializer.Create(new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            serializer.Binder = new Logic.Serialization.SaveGameSerializationBinder(serializer.Binder, Data.Serialization.saveGameTypeMapping);
            return serializer.Deserialize<T>(new JsonTextReader(new System.IO.StringReader(data)));
        }

        /// <summary>
        /// Splits the text into records of cells; a quote opens a quoted cell only at the cell's
        /// start. Records whose cells are all empty (blank lines) are dropped.
        /// </summary>
        private static List<string[]> ReadRecords(string text, bool trimValues)
        {
            var records = new List<string[]>();
            var record = new List<string>();
            var cell = new StringBuilder();
            var quoted = false;
            for (var i = 0; i <= text.Length; i++)
            {
                var end = i == text.Length;
                var c = end ? '\n' : text[i];
                if (quoted && !end)
                {
                    if (c != '"') cell.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') cell.Append(text[++i]);
                    else quoted = false;
                }
                else if (c == '"' && cell.ToString().Trim().Length == 0)
                {
                    quoted = true;
                    cell.Clear();
                }
                else if (c == ',' || c == '\n' || c == '\r')
                {
                    record.Add(trimValues ? cell.ToString().Trim() : cell.ToString());
                    cell.Clear();
                    if (c == ',') continue;
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (record.Any(value => value.Length > 0)) records.Add(record.ToArray());
                    record.Clear();
                }
                else
                {
                    cell.Append(c);
                }
            }
            return records;
        }

        /// <summary>
        /// For each header, the member of type filled from that column (null when none): a member
        /// whose column name equals the header, or failing that equals it ignoring case.
        /// </summary>
        private static MemberInfo[] MapColumns(Type type, List<CsvData> rows)
        {
            var headers = rows.Count > 0 ? rows[0].Keys.ToArray() : new string[0];
            var members = ColumnMembers(type).ToList();
            return headers.Select(header =>
                members.FirstOrDefault(m => m.Key == header).Value
                ?? members.FirstOrDefault(m => string.Equals(m.Key, header, StringComparison.OrdinalIgnoreCase)).Value)
                .ToArray();
        }

        private static IEnumerable<KeyValuePair<string, MemberInfo>> ColumnMembers(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var member in t.GetMembers(InstanceMembers | BindingFlags.DeclaredOnly))
                {
                    var attribute = member.GetCustomAttribute<CSVNameAttribute>();
                    if (attribute != null && string.IsNullOrEmpty(attribute.Name)) continue;
                    var mapped = false;
                    switch (member)
                    {
                        case FieldInfo field:
                            mapped = !field.IsInitOnly && (attribute != null || field.IsPublic);
                            break;
                        case PropertyInfo property:
                            var setter = property.GetSetMethod(true);
                            mapped = setter != null && property.GetIndexParameters().Length == 0
                                && (attribute != null || setter.IsPublic);
                            break;
                        case MethodInfo method:
                            mapped = attribute != null && method.GetParameters().Length == 1;
                            break;
                    }
                    if (mapped) yield return new KeyValuePair<string, MemberInfo>(attribute?.Name ?? member.Name, member);
                }
            }
        }

        private static object Fill(Type type, CsvData row, MemberInfo[] columns)
        {
            var target = Activator.CreateInstance(type, true);
            for (var i = 0; i < columns.Length; i++)
            {
                var cell = row[i];
                if (columns[i] == null || string.IsNullOrEmpty(cell)) continue;
                try
                {
                    switch (columns[i])
                    {
                        case FieldInfo field:
                            field.SetValue(target, ConvertValue(cell, field.FieldType));
                            break;
                        case PropertyInfo property:
                            property.SetValue(target, ConvertValue(cell, property.PropertyType));
                            break;
                        case MethodInfo method:
                            var accepted = method.Invoke(target, new[] { ConvertValue(cell, method.GetParameters()[0].ParameterType) });
                            if (accepted is bool ok && !ok)
                                Debug.LogWarningFormat("{0}: value '{1}' of column '{2}' was not accepted.", type.Name, cell, row.Keys.ElementAt(i));
                            break;
                    }
                }
                catch (Exception e)
                {
                    if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                    throw new FormatException($"{type.Name}: cannot read '{cell}' of column '{row.Keys.ElementAt(i)}': {e.Message}", e);
                }
            }
            return target;
        }

        private static object ConvertValue(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            var culture = CultureInfo.InvariantCulture;
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool))
                return bool.TryParse(text, out var flag) ? flag : double.Parse(text, culture) != 0;
            if (type == typeof(TimeSpan))
                return text.Contains(":") ? TimeSpan.Parse(text, culture) : TimeSpan.FromSeconds(double.Parse(text, culture));
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(text, type, culture);
            var converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(typeof(string))) return converter.ConvertFrom(null, culture, text);
            throw new NotSupportedException($"no conversion from text to {type.Name}");
        }
    }
}
